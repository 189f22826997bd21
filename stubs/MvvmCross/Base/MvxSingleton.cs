// Stands in for MvvmCross 6.4: MvvmCross.Base.MvxSingleton and MvxSingleton<TInterface> (namespace MvvmCross.Base).
using System;
using System.Collections.Generic;

namespace MvvmCross.Base
{
    /// <summary>
    /// Base of the framework's process-wide singletons; ClearAllSingletons disposes every live one.
    /// </summary>
    public abstract class MvxSingleton : IDisposable
    {
        private static readonly List<MvxSingleton> Singletons = new List<MvxSingleton>();

        protected MvxSingleton()
        {
            lock (Singletons)
            {
                Singletons.Add(this);
            }
        }

        ~MvxSingleton()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
        }

        public static void ClearAllSingletons()
        {
            MvxSingleton[] all;
            lock (Singletons)
            {
                all = Singletons.ToArray();
                Singletons.Clear();
            }
            foreach (var singleton in all)
            {
                singleton.Dispose();
            }
        }
    }

    /// <summary>
    /// A singleton reachable through the static Instance. A newer instance replaces the older one.
    /// </summary>
    public abstract class MvxSingleton<TInterface> : MvxSingleton where TInterface : class
    {
        protected MvxSingleton()
        {
            Instance = this as TInterface;
        }

        public static TInterface Instance { get; private set; }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && ReferenceEquals(Instance, this))
            {
                Instance = null;
            }
            base.Dispose(isDisposing);
        }
    }
}
