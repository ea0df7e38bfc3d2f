// Replacement for the XLabs library (XLabs.Ioc): SimpleContainer, the container the platform registers its services with.
using System;
using System.Collections.Generic;

namespace XLabs.Ioc
{
    /// <summary>Registers instances and types, and gives a resolver over them.</summary>
    public class SimpleContainer
    {
        private readonly Dictionary<Type, Func<object>> registrations = new Dictionary<Type, Func<object>>();

        /// <summary>Registers one instance, given on every resolve of T.</summary>
        public SimpleContainer Register<T>(T instance) where T : class
        {
            lock (registrations)
            {
                registrations[typeof(T)] = () => instance;
            }
            return this;
        }

        /// <summary>Registers a type; every resolve of TInterface makes a new TImpl.</summary>
        public SimpleContainer Register<TInterface, TImpl>()
            where TInterface : class
            where TImpl : class, TInterface, new()
        {
            lock (registrations)
            {
                registrations[typeof(TInterface)] = () => new TImpl();
            }
            return this;
        }

        /// <summary>A resolver over this container's registrations, later ones included.</summary>
        public IResolver GetResolver()
        {
            return new ContainerResolver(this);
        }

        private object Create(Type type)
        {
            Func<object> factory;
            lock (registrations)
            {
                if (!registrations.TryGetValue(type, out factory))
                {
                    return null;
                }
            }
            return factory();
        }

        private sealed class ContainerResolver : IResolver
        {
            private readonly SimpleContainer container;

            public ContainerResolver(SimpleContainer container)
            {
                this.container = container;
            }

            public T Resolve<T>() where T : class
            {
                return container.Create(typeof(T)) as T;
            }
        }
    }
}
