// Stand-in for MonsterLove.StateMachine (asset-store package, not on this machine): calls the owner's {State}_Enter / {State}_Exit methods.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace MonsterLove.StateMachine
{
    public class StateMachine<T> where T : struct, Enum
    {
        private readonly Dictionary<T, Action> enters = new Dictionary<T, Action>();
        private readonly Dictionary<T, Action> exits = new Dictionary<T, Action>();
        private bool hasState;

        public T State { get; private set; }
        public T LastState { get; private set; }
        public event Action<T> Changed;

        public static StateMachine<T> Initialize(MonoBehaviour component)
        {
            var fsm = new StateMachine<T>();
            foreach (T state in Enum.GetValues<T>())
            {
                fsm.Find(component, state + "_Enter", state, fsm.enters);
                fsm.Find(component, state + "_Exit", state, fsm.exits);
            }
            return fsm;
        }

        private void Find(object owner, string name, T state, Dictionary<T, Action> into)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    into[state] = (Action)Delegate.CreateDelegate(typeof(Action), owner, method);
                    return;
                }
            }
        }

        public void ChangeState(T newState)
        {
            Action call;
            if (hasState && exits.TryGetValue(State, out call))
            {
                call();
            }
            LastState = State;
            State = newState;
            hasState = true;
            if (enters.TryGetValue(newState, out call))
            {
                call();
            }
            Changed?.Invoke(newState);
        }
    }
}
