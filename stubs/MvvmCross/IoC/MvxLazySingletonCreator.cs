// Stands in for MvvmCross 6.4: MvvmCross.IoC.MvxLazySingletonCreator (namespace MvvmCross.IoC).
using System;

namespace MvvmCross.IoC
{
    /// <summary>
    /// Builds its type through the container on first use and then keeps that instance. A failed
    /// build is retried on the next use.
    /// </summary>
    public class MvxLazySingletonCreator
    {
        private readonly object _lockObject = new object();
        private readonly Type _type;
        private object _instance;

        public MvxLazySingletonCreator(Type type)
        {
            _type = type;
        }

        public object Instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }
                lock (_lockObject)
                {
                    return _instance ?? (_instance = Mvx.IoCProvider.IoCConstruct(_type));
                }
            }
        }
    }
}
