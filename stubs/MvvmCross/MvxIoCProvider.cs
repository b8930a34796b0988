// Stand-in for MvvmCross (IoC/MvxIoCProvider): a working container. Singletons (given, or built lazily on first
// Resolve), types built anew on each Resolve, and IoCConstruct, which builds any class through its public
// constructor with the most parameters, resolving each parameter from the container.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MvvmCross.IoC
{
    /// <summary>
    /// MvvmCross's container also offers open-generic registration, property injection and child
    /// containers; this stub has none of these.
    /// </summary>
    public class MvxIoCProvider : IMvxIoCProvider
    {
        private readonly object _lock = new object();
        private readonly Dictionary<Type, Func<object>> _factories = new Dictionary<Type, Func<object>>();

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            if (!TryResolve(type, out var resolved))
            {
                throw new MvxIoCResolveException($"Failed to resolve type {type.FullName}");
            }
            return resolved;
        }

        public bool TryResolve<T>(out T resolved) where T : class
        {
            var ok = TryResolve(typeof(T), out var value);
            resolved = value as T;
            return ok;
        }

        public bool TryResolve(Type type, out object resolved)
        {
            Func<object> factory;
            lock (_lock)
            {
                _factories.TryGetValue(type, out factory);
            }
            resolved = factory?.Invoke();
            return factory != null;
        }

        public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

        public object IoCConstruct(Type type)
        {
            var constructor = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault();
            if (constructor == null)
            {
                throw new MvxIoCResolveException($"No public constructor on {type.FullName}");
            }

            var arguments = new List<object>();
            foreach (var parameter in constructor.GetParameters())
            {
                if (TryResolve(parameter.ParameterType, out var argument))
                {
                    arguments.Add(argument);
                }
                else if (parameter.HasDefaultValue)
                {
                    arguments.Add(parameter.DefaultValue);
                }
                else
                {
                    throw new MvxIoCResolveException(
                        $"Failed to resolve parameter {parameter.Name} ({parameter.ParameterType.FullName}) of {type.FullName}");
                }
            }
            return constructor.Invoke(arguments.ToArray());
        }

        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
        {
            Register(typeof(TInterface), () => theObject);
        }

        public void RegisterSingleton(Type tInterface, object theObject)
        {
            Register(tInterface, () => theObject);
        }

        public void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom
        {
            Register(typeof(TFrom), () => IoCConstruct(typeof(TTo)));
        }

        public void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class
        {
            var instance = new Lazy<object>(() => constructor(), true);
            Register(typeof(TInterface), () => instance.Value);
        }

        public void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
        {
            var instance = new Lazy<object>(() => IoCConstruct(typeof(TType)), true);
            Register(typeof(TInterface), () => instance.Value);
        }

        private void Register(Type type, Func<object> factory)
        {
            lock (_lock)
            {
                _factories[type] = factory;
            }
        }
    }

    public class MvxIoCResolveException : Exception
    {
        public MvxIoCResolveException(string message) : base(message)
        {
        }
    }
}
