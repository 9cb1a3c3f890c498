// Stand-in for MonsterLove.StateMachine (asset-store package, not on this machine): calls the owner's {State}_Enter / {State}_Exit methods; a change to the current state does nothing.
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
            // Only {State}_Enter and {State}_Exit are bound here; MonsterLove also binds per-frame
            // methods such as {State}_Update, which this stub never calls.
            foreach (T state in Enum.GetValues<T>())
            {
                fsm.enters[state] = Find(component, state + "_Enter");
                fsm.exits[state] = Find(component, state + "_Exit");
            }
            return fsm;
        }

        private static Action Find(MonoBehaviour owner, string name)
        {
            MethodInfo method = owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return method == null ? null : (Action)Delegate.CreateDelegate(typeof(Action), owner, method);
        }

        public void ChangeState(T newState)
        {
            if (hasState)
            {
                if (EqualityComparer<T>.Default.Equals(State, newState))
                {
                    return;
                }
                exits[State]?.Invoke();
            }
            LastState = State;
            State = newState;
            hasState = true;
            enters[newState]?.Invoke();
            Changed?.Invoke(newState);
        }
    }
}
