// Stand-in for Zenject (asset-store package, not on this machine): instance bindings, [Inject] fields, MonoInstaller and SceneContext.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field)]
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
            for (Type type = injectable.GetType(); type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsDefined(typeof(InjectAttribute)))
                    {
                        object instance;
                        if (!instances.TryGetValue(field.FieldType, out instance))
                        {
                            throw new InvalidOperationException("Zenject: nothing bound for " + field.FieldType.Name + " (" + type.Name + "." + field.Name + ")");
                        }
                        field.SetValue(injectable, instance);
                    }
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
        public DiContainer Container { get; } = new DiContainer();

        private void Awake()
        {
            foreach (MonoInstaller installer in GetComponents<MonoInstaller>())
            {
                installer.Container = Container;
                installer.InstallBindings();
            }
            foreach (GameObject go in PlayerLoop.Objects)
            {
                foreach (MonoBehaviour behaviour in go.GetComponents<MonoBehaviour>())
                {
                    Container.Inject(behaviour);
                }
            }
        }
    }
}
