// Stands in for MvvmCross 6.4: MvvmCross.IoC.MvxIoCProvider (namespace MvvmCross.IoC), the IoC container.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Base;

namespace MvvmCross.IoC
{
    /// <summary>
    /// A small IoC container: singletons (given or lazily built), factories and types built on
    /// each resolve, and constructor injection (IoCConstruct) that fills constructor parameters
    /// from the container.
    /// </summary>
    public class MvxIoCProvider : MvxSingleton<IMvxIoCProvider>, IMvxIoCProvider
    {
        private static readonly object CreationLock = new object();

        private readonly Dictionary<Type, Resolver> _resolvers = new Dictionary<Type, Resolver>();
        private readonly object _lock = new object();

        [ThreadStatic]
        private static HashSet<Type> _constructing;

        public MvxIoCProvider()
        {
        }

        /// <summary>
        /// The current container; it is created when nothing has created one yet.
        /// </summary>
        public static new IMvxIoCProvider Instance => MvxSingleton<IMvxIoCProvider>.Instance ?? Initialize();

        /// <summary>
        /// Creates the container unless one exists, and returns the current one.
        /// </summary>
        public static IMvxIoCProvider Initialize()
        {
            lock (CreationLock)
            {
                if (MvxSingleton<IMvxIoCProvider>.Instance != null)
                {
                    return MvxSingleton<IMvxIoCProvider>.Instance;
                }
                return new MvxIoCProvider();
            }
        }

        private enum ResolverKind
        {
            Singleton,
            LazySingleton,
            Dynamic
        }

        private sealed class Resolver
        {
            private readonly object _sync = new object();
            private Func<object> _factory;
            private object _instance;
            private bool _creating;

            public Resolver(ResolverKind kind, object instance, Func<object> factory)
            {
                Kind = kind;
                _instance = instance;
                _factory = factory;
            }

            public ResolverKind Kind { get; }

            public object Resolve(Type forType)
            {
                switch (Kind)
                {
                    case ResolverKind.Singleton:
                        return _instance;
                    case ResolverKind.Dynamic:
                        return _factory();
                    default:
                        lock (_sync)
                        {
                            if (_instance != null)
                            {
                                return _instance;
                            }
                            if (_creating)
                            {
                                throw new MvxIoCResolveException("Circular reference while creating the singleton for {0}", forType.FullName);
                            }
                            _creating = true;
                            try
                            {
                                _instance = _factory();
                                _factory = null;
                                return _instance;
                            }
                            finally
                            {
                                _creating = false;
                            }
                        }
                }
            }
        }

        private void Register(Type type, Resolver resolver)
        {
            lock (_lock)
            {
                _resolvers[type] = resolver;
            }
        }

        private Resolver FindResolver(Type type)
        {
            lock (_lock)
            {
                _resolvers.TryGetValue(type, out var resolver);
                return resolver;
            }
        }

        public bool CanResolve<T>() where T : class => CanResolve(typeof(T));

        public bool CanResolve(Type type) => FindResolver(type) != null;

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            var resolver = FindResolver(type);
            if (resolver == null)
            {
                throw new MvxIoCResolveException("Failed to resolve type {0}", type.FullName);
            }
            return resolver.Resolve(type);
        }

        public bool TryResolve<T>(out T resolved) where T : class
        {
            var ok = TryResolve(typeof(T), out var value);
            resolved = value as T;
            return ok && resolved != null;
        }

        public bool TryResolve(Type type, out object resolved)
        {
            var resolver = FindResolver(type);
            if (resolver == null)
            {
                resolved = null;
                return false;
            }
            resolved = resolver.Resolve(type);
            return true;
        }

        /// <summary>
        /// Resolves a type that must be registered as a singleton.
        /// </summary>
        public T GetSingleton<T>() where T : class => (T)GetSingleton(typeof(T));

        public object GetSingleton(Type type)
        {
            var resolver = FindResolver(type);
            if (resolver == null || resolver.Kind == ResolverKind.Dynamic)
            {
                throw new MvxIoCResolveException("No singleton is registered for {0}", type.FullName);
            }
            return resolver.Resolve(type);
        }

        /// <summary>
        /// Resolves a type registered as built on each resolve.
        /// </summary>
        public T Create<T>() where T : class => (T)Create(typeof(T));

        public object Create(Type type)
        {
            var resolver = FindResolver(type);
            if (resolver == null || resolver.Kind != ResolverKind.Dynamic)
            {
                throw new MvxIoCResolveException("No dynamic registration for {0}", type.FullName);
            }
            return resolver.Resolve(type);
        }

        public void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom => RegisterType(typeof(TFrom), typeof(TTo));

        public void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class
            => Register(typeof(TInterface), new Resolver(ResolverKind.Dynamic, null, () => constructor()));

        public void RegisterType(Type type, Func<object> constructor)
            => Register(type, new Resolver(ResolverKind.Dynamic, null, constructor));

        /// <summary>
        /// In this stub, an open generic pair such as IList&lt;&gt; to List&lt;&gt; is stored under
        /// the open type, so resolving a closed form like IList&lt;int&gt; finds nothing, and
        /// constructing the open type throws. The library's container builds the matching closed
        /// implementation instead.
        /// </summary>
        public void RegisterType(Type tFrom, Type tTo)
            => Register(tFrom, new Resolver(ResolverKind.Dynamic, null, () => IoCConstruct(tTo)));

        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
            => RegisterSingleton(typeof(TInterface), (object)theObject);

        public void RegisterSingleton(Type tInterface, object theObject)
            => Register(tInterface, new Resolver(ResolverKind.Singleton, theObject, null));

        public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class
            => RegisterSingleton(typeof(TInterface), () => (object)theConstructor());

        public void RegisterSingleton(Type tInterface, Func<object> theConstructor)
            => Register(tInterface, new Resolver(ResolverKind.LazySingleton, null, theConstructor));

        public void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => LazyConstructAndRegisterSingleton(typeof(TInterface), typeof(TType));

        public void LazyConstructAndRegisterSingleton(Type tInterface, Type tType)
            => RegisterSingleton(tInterface, () => IoCConstruct(tType));

        public void ConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => RegisterSingleton(typeof(TInterface), IoCConstruct(typeof(TType)));

        public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

        /// <summary>
        /// Builds the type through its public constructor with the most parameters that the
        /// container can fill. A parameter the container cannot fill takes its default value
        /// when it is optional; otherwise the next constructor is tried.
        /// </summary>
        public object IoCConstruct(Type type)
        {
            if (type.IsAbstract || type.IsInterface || type.ContainsGenericParameters)
            {
                throw new MvxIoCResolveException("Cannot construct {0}: it is abstract or an open generic", type.FullName);
            }

            var constructing = _constructing ?? (_constructing = new HashSet<Type>());
            if (!constructing.Add(type))
            {
                throw new MvxIoCResolveException("Circular reference while constructing {0}", type.FullName);
            }

            try
            {
                var constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public)
                    .OrderByDescending(c => c.GetParameters().Length)
                    .ToList();
                if (constructors.Count == 0)
                {
                    throw new MvxIoCResolveException("No public constructor on {0}", type.FullName);
                }

                foreach (var constructor in constructors)
                {
                    if (TryGetArguments(constructor, out var arguments))
                    {
                        try
                        {
                            return constructor.Invoke(arguments);
                        }
                        catch (TargetInvocationException invocationException) when (invocationException.InnerException != null)
                        {
                            throw new MvxIoCResolveException(invocationException.InnerException, "Failed to construct {0}", type.FullName);
                        }
                    }
                }

                throw new MvxIoCResolveException("Failed to construct {0}: no constructor has parameters the container can fill", type.FullName);
            }
            finally
            {
                constructing.Remove(type);
            }
        }

        private bool TryGetArguments(ConstructorInfo constructor, out object[] arguments)
        {
            var parameters = constructor.GetParameters();
            arguments = new object[parameters.Length];
            for (var i = 0; i < parameters.Length; i++)
            {
                var parameter = parameters[i];
                if (TryResolve(parameter.ParameterType, out var value))
                {
                    arguments[i] = value;
                }
                else if (parameter.IsOptional)
                {
                    arguments[i] = parameter.HasDefaultValue ? parameter.DefaultValue : null;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
    }
}
