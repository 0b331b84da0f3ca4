// Stand-in for MvvmLightLibs' GalaSoft.MvvmLight.Ioc.SimpleIoc: a container of registered types, each created
// once (at once when asked to) and handed on as the same instance through CommonServiceLocator.
using System;
using System.Collections.Generic;
using System.Linq;
using CommonServiceLocator;

namespace GalaSoft.MvvmLight.Ioc
{
    public class SimpleIoc : IServiceLocator
    {
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();
        private readonly HashSet<Type> _registered = new HashSet<Type>();

        public static SimpleIoc Default { get; } = new SimpleIoc();

        public void Register<TClass>() where TClass : class => Register<TClass>(false);

        public void Register<TClass>(bool createInstanceImmediately) where TClass : class
        {
            lock (_instances)
            {
                _registered.Add(typeof(TClass));
            }

            if (createInstanceImmediately)
            {
                GetInstance(typeof(TClass));
            }
        }

        public object GetInstance(Type serviceType)
        {
            lock (_instances)
            {
                if (!_registered.Contains(serviceType))
                {
                    throw new ActivationException($"Type not registered: {serviceType.FullName}");
                }

                if (!_instances.TryGetValue(serviceType, out var instance))
                {
                    instance = Activator.CreateInstance(serviceType);
                    _instances[serviceType] = instance;
                }

                return instance;
            }
        }

        /// <summary>
        /// The key is ignored, so every key gives the one shared instance, whereas SimpleIoc keeps
        /// a separate instance for each key.
        /// </summary>
        public object GetInstance(Type serviceType, string key) => GetInstance(serviceType);

        public IEnumerable<object> GetAllInstances(Type serviceType)
        {
            yield return GetInstance(serviceType);
        }

        public TService GetInstance<TService>() => (TService)GetInstance(typeof(TService));

        public TService GetInstance<TService>(string key) => GetInstance<TService>();

        public IEnumerable<TService> GetAllInstances<TService>() => GetAllInstances(typeof(TService)).Cast<TService>();

        public object GetService(Type serviceType) => GetInstance(serviceType);
    }
}
