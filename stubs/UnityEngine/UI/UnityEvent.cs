// Stand-in for the Unity engine (no engine on this machine): UnityEvent with scene-wired (persistent) and runtime listeners.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        [Serializable]
        private class PersistentCall
        {
            public Object target;
            public string methodName;
        }

        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        private readonly List<UnityAction> runtimeCalls = new List<UnityAction>();

        // What the editor's scene wiring does: a call kept as target + method name, so a clone of the
        // hierarchy calls its own copy of the target.
        public void AddPersistentListener(UnityAction call)
        {
            m_PersistentCalls.Add(new PersistentCall { target = (Object)call.Target, methodName = call.Method.Name });
        }

        public void AddListener(UnityAction call)
        {
            runtimeCalls.Add(call);
        }

        public void Invoke()
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.target == null)
                    continue;
                for (Type type = call.target.GetType(); type != null; type = type.BaseType)
                {
                    MethodInfo method = type.GetMethod(call.methodName, BindingFlags.Instance | BindingFlags.Public
                        | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (method != null)
                    {
                        method.Invoke(call.target, null);
                        break;
                    }
                }
            }
            foreach (UnityAction call in runtimeCalls.ToArray())
                call();
        }
    }
}
