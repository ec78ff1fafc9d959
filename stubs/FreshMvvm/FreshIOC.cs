// Stand-in for FreshMvvm's FreshIOC container (not served here): one shared instance per
// registration, and constructor injection for concrete types that are not registered.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FreshMvvm
{
    public interface IFreshIOC
    {
        /// <summary>
        /// Both Register methods return nothing here, while FreshMvvm's return registration
        /// options, so calls such as AsMultiInstance cannot follow them.
        /// </summary>
        void Register<RegisterType>(RegisterType instance) where RegisterType : class;
        void Register<RegisterType, RegisterImplementation>() where RegisterType : class where RegisterImplementation : class, RegisterType;
        ResolveType Resolve<ResolveType>() where ResolveType : class;
        object Resolve(Type resolveType);
    }

    public static class FreshIOC
    {
        public static IFreshIOC Container { get; } = new FreshTinyIOCBuiltIn();
    }

    public class FreshTinyIOCBuiltIn : IFreshIOC
    {
        readonly object _lock = new object();
        readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();
        readonly Dictionary<Type, Type> _types = new Dictionary<Type, Type>();

        public void Register<RegisterType>(RegisterType instance) where RegisterType : class
        {
            lock (_lock)
            {
                _types.Remove(typeof(RegisterType));
                _instances[typeof(RegisterType)] = instance;
            }
        }

        public void Register<RegisterType, RegisterImplementation>() where RegisterType : class where RegisterImplementation : class, RegisterType
        {
            lock (_lock)
            {
                _instances.Remove(typeof(RegisterType));
                _types[typeof(RegisterType)] = typeof(RegisterImplementation);
            }
        }

        public ResolveType Resolve<ResolveType>() where ResolveType : class => (ResolveType)Resolve(typeof(ResolveType));

        public object Resolve(Type resolveType)
        {
            Type implementation;
            lock (_lock)
            {
                if (_instances.TryGetValue(resolveType, out var instance))
                    return instance;
                if (!_types.TryGetValue(resolveType, out implementation))
                    implementation = null;
            }
            if (implementation != null)
            {
                // A type registration is a singleton: built once, on first use.
                var created = Construct(implementation);
                lock (_lock)
                {
                    if (_instances.TryGetValue(resolveType, out var raced))
                        return raced;
                    if (_types.TryGetValue(resolveType, out var current) && current == implementation)
                        _instances[resolveType] = created;
                    return created;
                }
            }
            if (resolveType.IsInterface || resolveType.IsAbstract)
                throw new InvalidOperationException($"Unable to resolve type: {resolveType.FullName}");
            return Construct(resolveType);
        }

        object Construct(Type type)
        {
            // The constructor with the most parameters is taken even when one of its parameters
            // cannot be resolved, so that case throws, while TinyIoC, which FreshMvvm builds on,
            // falls back to a constructor it can satisfy.
            var ctor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault()
                ?? throw new InvalidOperationException($"No public constructor on {type.FullName}");
            var args = ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
            return ctor.Invoke(args);
        }
    }
}
