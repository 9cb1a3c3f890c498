// Stand-in for the Unity engine (no engine on this machine): the player loop that loads the scene, runs frames and messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        class Timer
        {
            public MonoBehaviour owner;
            public string method;
            public Action action;
            public double due;
            public int frame;
        }

        class Message
        {
            public MethodInfo method;
            public bool takesArgument;
        }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static readonly List<Collider> colliders = new List<Collider>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Timer> invokes = new List<Timer>();
        static readonly List<Timer> schedules = new List<Timer>();
        static readonly List<Object> pendingDestroys = new List<Object>();
        static readonly Dictionary<(Type, string), Message> messages = new Dictionary<(Type, string), Message>();
        static bool loaded, paused, destroyedAny;
        static double fixedTime;

        public static event Action Resetting;
        public static event Action FrameUpdate;

        // Every live GameObject in creation order, prefabs under inactive holders too.
        public static IReadOnlyList<GameObject> Objects { get { return objects; } }

        public static void LoadScene(Assembly game)
        {
            RunInitializers(game, RuntimeInitializeLoadType.BeforeSceneLoad);
            loaded = true;
            foreach (GameObject go in objects.ToArray())
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && !go.destroyed && go.activeInHierarchy)
                        Wake(mb);
            RunInitializers(game, RuntimeInitializeLoadType.AfterSceneLoad);
        }

        static void RunInitializers(Assembly game, RuntimeInitializeLoadType when)
        {
            foreach (Type type in game.GetTypes())
                foreach (MethodInfo m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var attribute = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (attribute != null && attribute.loadType == when)
                        Call(() => m.Invoke(null, null));
                }
        }

        public static void Frame()
        {
            Time.realNow += Time.FrameStep;
            if (paused)
                return;
            Time.frameCount++;
            Time.now += Time.deltaTime;
            for (bool any = true; any; )
            {
                any = false;
                foreach (MonoBehaviour mb in behaviours.ToArray())
                    if (mb.live && !mb.started)
                    {
                        mb.started = any = true;
                        Send(mb, "Start");
                    }
            }
            fixedTime += Time.deltaTime;
            Time.inFixedStep = true;
            try
            {
                // Each fixed step runs the physics before FixedUpdate, whereas Unity calls
                // FixedUpdate first and simulates after it, so FixedUpdate here sees positions
                // already moved in that step.
                for (; fixedTime >= Time.FixedStep - 1e-6; fixedTime -= Time.FixedStep)
                {
                    PhysicsStep.Step(Time.FixedStep, bodies, colliders);
                    Broadcast("FixedUpdate");
                }
            }
            finally
            {
                Time.inFixedStep = false;
            }
            Broadcast("Update");
            RunCoroutines(false);
            RunTimers(invokes);
            RunTimers(schedules);
            if (FrameUpdate != null)
                Call(FrameUpdate);
            Broadcast("LateUpdate");
            RunCoroutines(true);
            RunDestroys();
        }

        public static void Run(float seconds)
        {
            for (int n = (int)Math.Round(seconds / Time.FrameStep); n > 0; n--)
                Frame();
        }

        public static void Pause()
        {
            if (paused)
                return;
            paused = true;
            ToAwake("OnApplicationPause", true);
        }

        public static void Resume()
        {
            if (!paused)
                return;
            paused = false;
            ToAwake("OnApplicationPause", false);
        }

        // Destroys everything at once (OnDisable, OnDestroy), zeroes Time, drops every pending call.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parentTransform is null)
                    DestroyNow(go);
            foreach (GameObject go in objects)
                MarkDestroyed(go);
            objects.Clear();
            behaviours.Clear();
            bodies.Clear();
            colliders.Clear();
            coroutines.Clear();
            invokes.Clear();
            schedules.Clear();
            pendingDestroys.Clear();
            PhysicsStep.Reset();
            loaded = paused = destroyedAny = false;
            fixedTime = 0;
            Time.Reset();
            Resetting?.Invoke();
        }

        public static void Schedule(Action action, float seconds = 0f)
        {
            schedules.Add(new Timer { action = action, due = Time.now + seconds, frame = Time.frameCount + 1 });
        }

        internal static void Register(GameObject go)
        {
            go.registered = true;
            objects.Add(go);
        }

        internal static void Track(Component c)
        {
            if (c is MonoBehaviour mb)
                behaviours.Add(mb);
            else if (c is Rigidbody body)
                bodies.Add(body);
            else if (c is Collider collider)
                colliders.Add(collider);
        }

        // A clone enters the scene: registered parent first, awake at once when active after load.
        internal static void Adopt(GameObject root)
        {
            RegisterTree(root);
            if (loaded && root.activeInHierarchy)
                WakeTree(root);
        }

        static void RegisterTree(GameObject go)
        {
            Register(go);
            foreach (Transform child in go.transform.children)
                RegisterTree(child.gameObject);
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour mb && loaded && c.gameObject.registered && c.gameObject.activeInHierarchy)
                Wake(mb);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (!loaded || !go.registered || go.destroyed)
                return;
            bool active = go.activeInHierarchy;
            if (active && !wasActive)
                WakeTree(go);
            else if (!active && wasActive)
                SleepTree(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.awoken || mb.destroyed || !mb.gameObject.activeInHierarchy)
                return;
            if (mb.enabled && !mb.live)
            {
                mb.live = true;
                Send(mb, "OnEnable");
            }
            else if (!mb.enabled && mb.live)
            {
                mb.live = false;
                // Disabling the behaviour stops its coroutines here; in Unity they keep running
                // until the object goes inactive or the behaviour is destroyed.
                StopCoroutines(mb);
                Send(mb, "OnDisable");
            }
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken && !mb.destroyed)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb.enabled && !mb.live && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.live = true;
                Send(mb, "OnEnable");
            }
        }

        static void WakeTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!go.activeInHierarchy)
                    return;
                if (c is MonoBehaviour mb)
                    Wake(mb);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf && go.activeInHierarchy)
                    WakeTree(child.gameObject);
        }

        // Coroutines end when their behaviour is disabled or its object goes inactive.
        static void SleepTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.live)
                {
                    mb.live = false;
                    StopCoroutines(mb);
                    Send(mb, "OnDisable");
                }
            foreach (Transform child in go.transform.children.ToArray())
                SleepTree(child.gameObject);
        }

        internal static void Destroy(Object obj)
        {
            if (obj is object && !obj.destroyed && !pendingDestroys.Contains(obj))
                pendingDestroys.Add(obj);
        }

        static void RunDestroys()
        {
            while (pendingDestroys.Count > 0)
            {
                Object[] batch = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (Object obj in batch)
                    DestroyNow(obj);
            }
            if (destroyedAny)
            {
                destroyedAny = false;
                objects.RemoveAll(go => go.destroyed);
                behaviours.RemoveAll(c => c.destroyed);
                bodies.RemoveAll(c => c.destroyed);
                colliders.RemoveAll(c => c.destroyed);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            destroyedAny = true;
            if (obj is GameObject go)
            {
                if (loaded && go.registered && go.activeInHierarchy)
                    SleepTree(go);
                SendTree(go, "OnDestroy");
                go.transform.SetParentRaw(null);
                MarkDestroyed(go);
            }
            else if (obj is MonoBehaviour mb)
            {
                if (mb.live)
                {
                    mb.live = false;
                    Send(mb, "OnDisable");
                }
                if (mb.awoken)
                    Send(mb, "OnDestroy");
                mb.gameObject.components.Remove(mb);
                mb.destroyed = true;
            }
            else if (obj is Component c)
            {
                // A Transform is quietly kept here; Unity also keeps it but logs an error.
                if (c is Transform)
                    return;
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else
                obj.destroyed = true;
        }

        static void SendTree(GameObject go, string message)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken)
                    Send(mb, message);
            foreach (Transform child in go.transform.children.ToArray())
                SendTree(child.gameObject, message);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb)
                    mb.live = false;
            }
            foreach (Transform child in go.transform.children)
                MarkDestroyed(child.gameObject);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == owner)
                    c.done = true;
        }

        // Runs the routine to its next yield and notes what it waits for.
        static void Advance(Coroutine c)
        {
            bool more = false;
            Call(() => more = c.routine.MoveNext());
            if (!more)
            {
                c.done = true;
                return;
            }
            object yielded = c.routine.Current;
            // Any other yielded value, such as a Coroutine, a nested IEnumerator or
            // WaitForFixedUpdate, waits just one frame here, whereas Unity waits for the inner
            // routine to finish or for the next fixed step.
            c.frame = Time.frameCount + 1;
            c.due = yielded is WaitForSeconds wait ? Time.now + wait.seconds : 0;
            c.endOfFrame = yielded is WaitForEndOfFrame;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || c.endOfFrame != endOfFrame)
                    continue;
                if (c.owner.destroyed)
                    c.done = true;
                else if (endOfFrame || Time.frameCount >= c.frame && Time.now >= c.due - 1e-9)
                    Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float seconds)
        {
            invokes.Add(new Timer { owner = owner, method = method, due = Time.now + seconds, frame = Time.frameCount + 1 });
        }

        static void RunTimers(List<Timer> timers)
        {
            foreach (Timer t in timers.ToArray())
            {
                if (t.owner is object && t.owner.destroyed)
                    timers.Remove(t);
                else if (Time.frameCount >= t.frame && Time.now >= t.due - 1e-9)
                {
                    timers.Remove(t);
                    if (t.action != null)
                        Call(t.action);
                    else
                        Send(t.owner, t.method);
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.live && mb.started && Find(mb.GetType(), message) != null)
                    Send(mb, message);
        }

        static void ToAwake(string message, object argument)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy)
                    Send(mb, message, argument);
        }

        internal static void SendAll(GameObject go, string message, object argument)
        {
            if (go.destroyed || !go.activeInHierarchy)
                return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
                    Send(mb, message, argument);
        }

        // A message is found by name on the type and its base types, whatever its access, and called once.
        static void Send(MonoBehaviour mb, string name, object argument = null)
        {
            Message m = Find(mb.GetType(), name);
            if (m == null)
                return;
            object result = null;
            Call(() => result = m.method.Invoke(mb, m.takesArgument ? new[] { argument } : null));
            if (result is IEnumerator routine)
                StartCoroutine(mb, routine);
        }

        static Message Find(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out Message found))
                return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1)
                    {
                        found = new Message { method = m, takesArgument = m.GetParameters().Length == 1 };
                        break;
                    }
            return messages[(type, name)] = found;
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            Message m = Find(type, name);
            if (m == null)
                throw new MissingMethodException(type.Name, name);
            return m.method;
        }

        // As in Unity, an exception in a script is logged and the loop goes on.
        static void Call(Action action)
        {
            try
            {
                action();
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
