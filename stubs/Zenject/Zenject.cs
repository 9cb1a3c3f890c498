// Stand-in for Zenject (asset-store package, not on this machine): instance bindings, [Inject] fields, MonoInstaller and SceneContext.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    public class InjectAttribute : Attribute
    {
    }

    public class DiContainer
    {
        private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public InstanceBinder BindInstance<T>(T instance)
        {
            instances[typeof(T)] = instance;
            return new InstanceBinder();
        }

        public void Inject(object injectable)
        {
            // Private [Inject] fields declared in a base class are not found here, unlike in
            // Zenject; an unbound field throws KeyNotFoundException rather than Zenject's resolve
            // error.
            foreach (FieldInfo field in injectable.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (field.IsDefined(typeof(InjectAttribute)))
                {
                    field.SetValue(injectable, instances[field.FieldType]);
                }
            }
        }
    }

    public class InstanceBinder
    {
        // An instance binding is one shared object already.
        public void AsSingle()
        {
        }
    }

    public abstract class MonoInstaller : MonoBehaviour
    {
        protected internal DiContainer Container { get; internal set; }

        public virtual void InstallBindings()
        {
        }
    }

    public abstract class MonoInstaller<TDerived> : MonoInstaller where TDerived : MonoInstaller<TDerived>
    {
    }

    public class SceneContext : MonoBehaviour
    {
        private readonly DiContainer container = new DiContainer();

        private void Awake()
        {
            foreach (MonoInstaller installer in GetComponents<MonoInstaller>())
            {
                installer.Container = container;
                installer.InstallBindings();
            }
            foreach (GameObject go in PlayerLoop.Objects)
            {
                foreach (MonoBehaviour behaviour in go.GetComponents<MonoBehaviour>())
                {
                    container.Inject(behaviour);
                }
            }
        }
    }
}
