// Stands in for MvvmCross 6.4: MvvmCross.Core.MvxSetup (namespace MvvmCross.Core), the start-up sequence.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Base;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Converters;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Core
{
    /// <summary>
    /// Builds the framework in two steps. Primary: the container, the main-thread dispatcher and
    /// InitializeFirstChance. Secondary: the plugins, the view-model loader, CreateApp (registered
    /// as IMvxApplication), the navigation service, the app's Initialize (which registers its
    /// services and app start), the views container, the view presenter and InitializeLastChance.
    /// </summary>
    public abstract class MvxSetup : IMvxSetup
    {
        public virtual void InitializePrimary()
        {
            var provider = InitializeIoC();
            provider.RegisterSingleton<IMvxSetup>(this);
            MvxLog.Instance.Trace("Setup: primary start, log provider {0}", GetDefaultLogProviderType());
            var dispatcher = CreateMainThreadDispatcher();
            provider.RegisterSingleton<IMvxMainThreadDispatcher>(dispatcher);
            if (dispatcher is IMvxMainThreadAsyncDispatcher asyncDispatcher)
            {
                provider.RegisterSingleton(asyncDispatcher);
            }
            InitializeFirstChance();
        }

        public virtual void InitializeSecondary()
        {
            LoadPlugins();
            Mvx.IoCProvider.RegisterSingleton<IMvxViewModelLoader>(new MvxViewModelLoader());
            if (Mvx.IoCProvider.TryResolve<IMvxTextSerializer>(out var serializer))
            {
                Mvx.IoCProvider.RegisterSingleton<IMvxNavigationSerializer>(new MvxNavigationSerializer(serializer));
            }

            var app = CreateApp();
            Mvx.IoCProvider.RegisterSingleton(app);
            InitializeNavigationService();
            InitializeApp(app);

            InitializeViewsContainer();
            InitializeViewPresenter();
            InitializeLastChance();
        }

        protected virtual IMvxIoCProvider InitializeIoC()
        {
            return MvxIoCProvider.Initialize();
        }

        /// <summary>
        /// The dispatcher of "main-thread" work; the default runs it inline.
        /// </summary>
        protected virtual IMvxMainThreadDispatcher CreateMainThreadDispatcher()
        {
            return new MvxMainThreadAsyncDispatcher();
        }

        public virtual MvxLogProviderType GetDefaultLogProviderType() => MvxLogProviderType.Console;

        protected virtual void InitializeFirstChance()
        {
        }

        /// <summary>
        /// The last step of the setup; the base builds the binding services.
        /// </summary>
        protected virtual void InitializeLastChance()
        {
            InitializeBindingBuilder();
        }

        /// <summary>
        /// Registers the target-binding registry (filled by FillTargetFactories) and the value
        /// converters (filled by FillValueConverters).
        /// </summary>
        protected virtual void InitializeBindingBuilder()
        {
            var targets = new MvxTargetBindingFactoryRegistry();
            Mvx.IoCProvider.RegisterSingleton<IMvxTargetBindingFactoryRegistry>(targets);
            FillTargetFactories(targets);

            var converters = new MvxValueConverterRegistry();
            Mvx.IoCProvider.RegisterSingleton<IMvxValueConverterLookup>(converters);
            Mvx.IoCProvider.RegisterSingleton<IMvxValueConverterRegistry>(converters);
            FillValueConverters(converters);
        }

        protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
        }

        /// <summary>
        /// Registers the converters of the view assemblies and of the framework (Visibility).
        /// </summary>
        protected virtual void FillValueConverters(IMvxValueConverterRegistry registry)
        {
            if (registry is MvxValueConverterRegistry converters)
            {
                foreach (var assembly in GetViewAssemblies().Concat(new[] { typeof(MvxSetup).Assembly }).Distinct())
                {
                    converters.AddOrOverwriteFrom(assembly);
                }
            }
        }

        protected abstract IMvxApplication CreateApp();

        protected virtual void InitializeApp(IMvxApplication app)
        {
            app.Initialize();
        }

        protected virtual void InitializeNavigationService()
        {
            Mvx.IoCProvider.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService(Mvx.IoCProvider.Resolve<IMvxViewModelLoader>()));
        }

        /// <summary>
        /// The assemblies searched for plugins ([MvxPlugin] classes).
        /// </summary>
        protected virtual IEnumerable<Assembly> GetPluginAssemblies()
        {
            return new[] { typeof(MvxSetup).Assembly };
        }

        protected virtual void LoadPlugins()
        {
            var pluginTypes = GetPluginAssemblies().Distinct()
                .SelectMany(a => a.ExceptionSafeGetTypes())
                .Where(t => !t.IsAbstract && typeof(IMvxPlugin).IsAssignableFrom(t) && t.GetCustomAttribute<MvxPluginAttribute>() != null);
            foreach (var pluginType in pluginTypes)
            {
                ((IMvxPlugin)Activator.CreateInstance(pluginType)).Load();
            }
        }

        /// <summary>
        /// The assemblies searched for views; by default the assembly of the concrete setup.
        /// </summary>
        protected virtual IEnumerable<Assembly> GetViewAssemblies()
        {
            return new[] { GetType().Assembly };
        }

        protected virtual void InitializeViewsContainer()
        {
            var container = new MvxViewsContainer();
            container.AddFromAssemblies(GetViewAssemblies());
            Mvx.IoCProvider.RegisterSingleton<IMvxViewsContainer>(container);
        }

        /// <summary>
        /// Registers the presenter the platform makes as IMvxViewPresenter (none in the core).
        /// </summary>
        protected virtual void InitializeViewPresenter()
        {
        }
    }
}
