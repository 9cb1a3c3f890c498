// Stand-in for the Unity engine (no engine on this machine): Object, its null checks, Instantiate and Destroy.
namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal readonly int id = ++nextId;
        internal bool destroyed;
        string objectName = "";

        /// <summary>
        /// A destroyed object still gives its name here; Unity throws when the name of a destroyed
        /// object is read.
        /// </summary>
        public string name
        {
            get { return this is Component c && c.gameObject is object ? c.gameObject.name : objectName; }
            set { if (this is Component c && c.gameObject is object) c.gameObject.name = value; else objectName = value; }
        }

        // A destroyed object equals null, as in Unity.
        static bool IsNull(Object o) { return o is null || o.destroyed; }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }

        public override int GetHashCode() { return id; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Serializer.Instantiate(original, null, true);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Serializer.Instantiate(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Serializer.Instantiate(original, parent, worldPositionStays);
        }

        // Takes effect at the end of the frame: OnDisable, OnDestroy, then gone.
        public static void Destroy(Object obj)
        {
            PlayerLoop.Destroy(obj);
        }
    }
}
