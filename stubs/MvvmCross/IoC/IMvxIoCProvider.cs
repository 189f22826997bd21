// Stands in for MvvmCross 6.4: MvvmCross.IoC.IMvxIoCProvider (namespace MvvmCross.IoC).
using System;

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        bool CanResolve<T>() where T : class;

        bool CanResolve(Type type);

        T Resolve<T>() where T : class;

        object Resolve(Type type);

        bool TryResolve<T>(out T resolved) where T : class;

        bool TryResolve(Type type, out object resolved);

        T GetSingleton<T>() where T : class;

        object GetSingleton(Type type);

        T Create<T>() where T : class;

        object Create(Type type);

        void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom;

        void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class;

        void RegisterType(Type type, Func<object> constructor);

        void RegisterType(Type tFrom, Type tTo);

        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;

        void RegisterSingleton(Type tInterface, object theObject);

        void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class;

        void RegisterSingleton(Type tInterface, Func<object> theConstructor);

        void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;

        void LazyConstructAndRegisterSingleton(Type tInterface, Type tType);

        void ConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;

        T IoCConstruct<T>() where T : class;

        object IoCConstruct(Type type);
    }
}
