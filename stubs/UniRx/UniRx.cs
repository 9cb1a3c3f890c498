// Stand-in for UniRx (asset-store package, not on this machine): subjects, a frame timer and reactive properties over System.IObservable.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    /// <summary>
    /// Only OnNext is offered here; UniRx's Subject is also an IObserver&lt;T&gt; with OnError and
    /// OnCompleted, which this stub lacks.
    /// </summary>
    public class Subject<T> : IObservable<T>
    {
        private readonly List<IObserver<T>> observers = new List<IObserver<T>>();

        public void OnNext(T value)
        {
            foreach (IObserver<T> observer in observers.ToArray())
            {
                observer.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            observers.Add(observer);
            return new Subscription(() => observers.Remove(observer));
        }
    }

    public class ReactiveProperty<T> : IObservable<T>
    {
        private readonly Subject<T> changes = new Subject<T>();
        private T value;

        public ReactiveProperty(T initialValue)
        {
            value = initialValue;
        }

        public T Value
        {
            get { return value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value))
                {
                    return;
                }
                this.value = value;
                changes.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            observer.OnNext(value);
            return changes.Subscribe(observer);
        }
    }

    public static class Observable
    {
        public static IObservable<long> Timer(TimeSpan dueTime)
        {
            return new TimerObservable(dueTime);
        }

        private class TimerObservable : IObservable<long>
        {
            private readonly TimeSpan dueTime;

            public TimerObservable(TimeSpan dueTime)
            {
                this.dueTime = dueTime;
            }

            public IDisposable Subscribe(IObserver<long> observer)
            {
                bool disposed = false;
                PlayerLoop.Schedule(() =>
                {
                    if (!disposed)
                    {
                        observer.OnNext(0L);
                        observer.OnCompleted();
                    }
                }, (float)dueTime.TotalSeconds);
                return new Subscription(() => disposed = true);
            }
        }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new ActionObserver<T>(onNext));
        }

        private class ActionObserver<T> : IObserver<T>
        {
            private readonly Action<T> onNext;

            public ActionObserver(Action<T> onNext)
            {
                this.onNext = onNext;
            }

            public void OnNext(T value) { onNext(value); }
            public void OnError(Exception error) { throw error; }
            public void OnCompleted() { }
        }
    }

    internal class Subscription : IDisposable
    {
        private Action dispose;

        public Subscription(Action dispose)
        {
            this.dispose = dispose;
        }

        public void Dispose()
        {
            dispose?.Invoke();
            dispose = null;
        }
    }
}
