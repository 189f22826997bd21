// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Core.MvxAndroidSetup (namespace MvvmCross.Platforms.Android.Core).
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Views;
using Android.Widget;
using MvvmCross.Base;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Core;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android.Binding.Target;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Core
{
    /// <summary>
    /// The Android setup: the core sequence plus the platform services (the globals, the activity
    /// lifetime monitor and top activity, the view type cache, the asset loader, the child
    /// view-model cache) and the view presenter (CreateViewPresenter).
    /// </summary>
    public abstract class MvxAndroidSetup : MvxSetup, IMvxAndroidGlobals
    {
        private MvxAndroidLifetimeMonitor _lifetimeMonitor;

        protected MvxAndroidSetup()
        {
        }

        /// <summary>
        /// The application context, given by the setup singleton before the setup runs.
        /// </summary>
        protected Context ApplicationContext { get; private set; }

        Context IMvxAndroidGlobals.ApplicationContext => ApplicationContext;

        public virtual string ExecutableNamespace => GetType().Namespace;

        public virtual Assembly ExecutableAssembly => GetType().Assembly;

        public virtual void PlatformInitialize(Context applicationContext)
        {
            ApplicationContext = applicationContext?.ApplicationContext ?? applicationContext;
        }

        public override void InitializePrimary()
        {
            base.InitializePrimary();
            Mvx.IoCProvider.RegisterSingleton<IMvxAndroidGlobals>(this);
            InitializeLifetimeMonitor();
            InitializeAndroidCurrentTopActivity();
            Mvx.IoCProvider.RegisterSingleton<IMvxChildViewModelCache>(new MvxChildViewModelCache());
            Mvx.IoCProvider.RegisterSingleton<IMvxResourceLoader>(new MvxAndroidResourceLoader(ApplicationContext));
        }

        public override void InitializeSecondary()
        {
            var viewTypes = new MvxTypeCache<View>();
            foreach (var assembly in AndroidViewAssemblies)
            {
                viewTypes.AddAssembly(assembly);
            }
            Mvx.IoCProvider.RegisterSingleton<IMvxTypeCache<View>>(viewTypes);
            base.InitializeSecondary();
        }

        /// <summary>
        /// The Android target bindings: Text on text views (two-way on edit texts), Checked on
        /// compound buttons (two-way), Visible and Hidden on views. Properties and events of a
        /// view (Visibility, Enabled, Click, ItemsSource, ItemClick) need no registration.
        /// </summary>
        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            base.FillTargetFactories(registry);
            registry.RegisterFactory(new MvxCustomBindingFactory<TextView>("Text", view => new MvxTextViewTextTargetBinding(view)));
            registry.RegisterFactory(new MvxCustomBindingFactory<CompoundButton>("Checked", view => new MvxCompoundButtonCheckedTargetBinding(view)));
            registry.RegisterFactory(new MvxCustomBindingFactory<View>("Visible", view => new MvxViewVisibleBinding(view)));
            registry.RegisterFactory(new MvxCustomBindingFactory<View>("Hidden", view => new MvxViewHiddenBinding(view)));
        }

        protected override IMvxMainThreadDispatcher CreateMainThreadDispatcher()
        {
            return new MvxAndroidMainThreadDispatcher();
        }

        protected MvxAndroidLifetimeMonitor LifetimeMonitor => _lifetimeMonitor ?? (_lifetimeMonitor = new MvxAndroidLifetimeMonitor());

        /// <summary>
        /// Registers the activity lifetime listener and IMvxLifetime.
        /// </summary>
        protected virtual void InitializeLifetimeMonitor()
        {
            Mvx.IoCProvider.RegisterSingleton<IMvxAndroidActivityLifetimeListener>(LifetimeMonitor);
            Mvx.IoCProvider.RegisterSingleton<IMvxLifetime>(LifetimeMonitor);
        }

        /// <summary>
        /// Registers IMvxAndroidCurrentTopActivity.
        /// </summary>
        protected virtual void InitializeAndroidCurrentTopActivity()
        {
            Mvx.IoCProvider.RegisterSingleton<IMvxAndroidCurrentTopActivity>(LifetimeMonitor);
        }

        /// <summary>
        /// The assemblies holding the app's views: the setup's own assembly and the framework's.
        /// </summary>
        protected virtual IEnumerable<Assembly> AndroidViewAssemblies
        {
            get
            {
                return new[] { GetType().Assembly, typeof(View).Assembly, typeof(MvxAndroidSetup).Assembly }.Distinct();
            }
        }

        protected override IEnumerable<Assembly> GetViewAssemblies()
        {
            return AndroidViewAssemblies;
        }

        protected override IEnumerable<Assembly> GetPluginAssemblies()
        {
            return base.GetPluginAssemblies().Concat(new[] { typeof(MvxAndroidSetup).Assembly }).Distinct();
        }

        protected virtual IMvxAndroidViewPresenter CreateViewPresenter()
        {
            return new MvxAndroidViewPresenter(AndroidViewAssemblies);
        }

        protected override void InitializeViewPresenter()
        {
            var presenter = CreateViewPresenter();
            Mvx.IoCProvider.RegisterSingleton(presenter);
            Mvx.IoCProvider.RegisterSingleton<IMvxViewPresenter>(presenter);
        }
    }
}
