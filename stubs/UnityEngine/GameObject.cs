// Stand-in for the Unity engine (no engine on this machine): GameObject, a named holder of components in the hierarchy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool registered;

        // UI objects are made with typeof(RectTransform).
        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            // Of the listed types only RectTransform is used; Unity also adds a component for
            // every other type given, which this constructor leaves out.
            PlayerLoop.Register(this);
        }

        // Not yet in the scene: Instantiate builds clones with this.
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            transform = rect ? new RectTransform() : new Transform();
            Attach(transform);
        }

        public Transform transform { get; private set; }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t is object; t = t.parentTransform)
                    if (!t.gameObject.activeSelf)
                        return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            bool was = activeInHierarchy;
            activeSelf = value;
            PlayerLoop.ActiveChanged(this, was);
        }

        /// <summary>
        /// A tag that is not defined just gives false here; Unity reports an error for it.
        /// </summary>
        public bool CompareTag(string tag) { return this.tag == tag; }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            Attach(component);
            Serializer.FillDefaults(component, 0);
            PlayerLoop.Added(component);
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            PlayerLoop.Track(component);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T found)
                    return found;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
                if (c is T found)
                    list.Add(found);
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            if (includeInactive || activeInHierarchy)
                Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive)
        {
            foreach (Component c in components)
                if (c is T found)
                    list.Add(found);
            foreach (Transform child in transform.children)
                if (includeInactive || child.gameObject.activeSelf)
                    child.gameObject.Collect(list, includeInactive);
        }
    }
}
