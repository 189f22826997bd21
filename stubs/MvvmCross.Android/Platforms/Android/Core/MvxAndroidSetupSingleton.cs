// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Core.MvxAndroidSetupSingleton (namespace MvvmCross.Platforms.Android.Core).
using System;
using System.Linq;
using Android.Content;
using MvvmCross.Exceptions;
using MvvmCross.IoC;

namespace MvvmCross.Platforms.Android.Core
{
    /// <summary>
    /// Runs the app's setup once per process: it finds the app's MvxAndroidSetup subclass, builds
    /// it, gives it the application context and runs both steps. Headless, the whole setup runs
    /// synchronously on the caller's thread.
    /// </summary>
    public class MvxAndroidSetupSingleton
    {
        private static readonly object LockObject = new object();
        private static MvxAndroidSetupSingleton _instance;

        private readonly Context _applicationContext;
        private MvxAndroidSetup _setup;
        private bool _initialized;
        private bool _initializing;

        protected MvxAndroidSetupSingleton(Context applicationContext)
        {
            _applicationContext = applicationContext;
        }

        public static MvxAndroidSetupSingleton EnsureSingletonAvailable(Context applicationContext)
        {
            lock (LockObject)
            {
                return _instance ?? (_instance = new MvxAndroidSetupSingleton(applicationContext));
            }
        }

        public MvxAndroidSetup Setup => _setup;

        public bool IsInitialized => _initialized;

        /// <summary>
        /// Runs the setup unless it ran (or is running) already.
        /// </summary>
        public virtual void EnsureInitialized()
        {
            lock (LockObject)
            {
                if (_initialized || _initializing)
                {
                    return;
                }
                _initializing = true;
            }
            try
            {
                _setup = CreateSetup();
                _setup.PlatformInitialize(_applicationContext);
                _setup.InitializePrimary();
                _setup.InitializeSecondary();
                _initialized = true;
            }
            finally
            {
                _initializing = false;
            }
        }

        /// <summary>
        /// The app's setup class: the concrete subclass of MvxAndroidSetup among the loaded
        /// assemblies (one named "Setup" when there are several).
        /// </summary>
        protected virtual MvxAndroidSetup CreateSetup()
        {
            var candidates = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a => a.ExceptionSafeGetTypes())
                .Where(t => typeof(MvxAndroidSetup).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructor(Type.EmptyTypes) != null)
                .ToList();
            var setupType = candidates.FirstOrDefault(t => t.Name == "Setup") ?? candidates.FirstOrDefault();
            if (setupType == null)
            {
                throw new MvxException("No MvxAndroidSetup subclass was found in the loaded assemblies");
            }
            return (MvxAndroidSetup)Activator.CreateInstance(setupType);
        }
    }
}
