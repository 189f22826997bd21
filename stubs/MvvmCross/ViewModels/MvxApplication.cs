// Stands in for MvvmCross 6.4: MvvmCross.ViewModels.MvxApplication (namespace MvvmCross.ViewModels).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.IoC;

namespace MvvmCross.ViewModels
{
    /// <summary>
    /// The app object: Initialize registers the app's services and its app start.
    /// </summary>
    public abstract class MvxApplication : IMvxApplication
    {
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Runs when the app start begins; a non-null result replaces the start hint.
        /// </summary>
        public virtual Task<object> Startup(object hint)
        {
            return Task.FromResult(hint);
        }

        public virtual void Reset()
        {
        }

        /// <summary>
        /// The creatable types of the app's own assembly (the assembly of the concrete app class).
        /// </summary>
        protected IEnumerable<Type> CreatableTypes()
        {
            return CreatableTypes(GetType().GetTypeInfo().Assembly);
        }

        protected IEnumerable<Type> CreatableTypes(Assembly assembly)
        {
            return assembly.CreatableTypes();
        }

        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
        {
            Mvx.IoCProvider.ConstructAndRegisterSingleton<IMvxAppStart, MvxAppStart<TViewModel>>();
        }

        protected void RegisterAppStart(IMvxAppStart appStart)
        {
            Mvx.IoCProvider.RegisterSingleton(appStart);
        }

        /// <summary>
        /// Builds the app start through the container (its constructor receives the app and the
        /// navigation service) and registers it as IMvxAppStart.
        /// </summary>
        protected virtual void RegisterCustomAppStart<TMvxAppStart>() where TMvxAppStart : class, IMvxAppStart
        {
            Mvx.IoCProvider.ConstructAndRegisterSingleton<IMvxAppStart, TMvxAppStart>();
        }
    }
}
