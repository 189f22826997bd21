// Stands in for MvvmCross 6.4: MvvmCross.Mvx (namespace MvvmCross), the static entry point to the IoC container.
using System;
using MvvmCross.Base;
using MvvmCross.IoC;

namespace MvvmCross
{
    /// <summary>
    /// Static access to the container. The container is created on first use when no setup has
    /// created it yet, so code running without a platform setup (tests, tools) still resolves.
    /// </summary>
    public static class Mvx
    {
        public static IMvxIoCProvider IoCProvider => MvxSingleton<IMvxIoCProvider>.Instance ?? MvxIoCProvider.Initialize();

        public static TService Resolve<TService>() where TService : class => IoCProvider.Resolve<TService>();

        public static bool CanResolve<TService>() where TService : class => IoCProvider.CanResolve<TService>();

        public static bool TryResolve<TService>(out TService service) where TService : class => IoCProvider.TryResolve(out service);

        public static TService GetSingleton<TService>() where TService : class => IoCProvider.GetSingleton<TService>();

        public static void RegisterSingleton<TInterface>(TInterface service) where TInterface : class => IoCProvider.RegisterSingleton(service);

        public static void RegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class => IoCProvider.RegisterSingleton(constructor);

        public static void RegisterType<TInterface, TType>() where TInterface : class where TType : class, TInterface => IoCProvider.RegisterType<TInterface, TType>();

        public static void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => IoCProvider.LazyConstructAndRegisterSingleton<TInterface, TType>();

        public static TType IoCConstruct<TType>() where TType : class => IoCProvider.IoCConstruct<TType>();
    }
}
