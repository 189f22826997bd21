// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Views.MvxAndroidViewExtensions (namespace MvvmCross.Platforms.Android.Views),
// the activity side of the view-model lifecycle, shared by MvxActivity and MvxFragmentActivity.
using System;
using System.Reflection;
using Android.App;
using Android.OS;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Android.Views
{
    public static class MvxAndroidViewExtensions
    {
        /// <summary>The intent extra that carries a serialized MvxViewModelRequest.</summary>
        public const string ExtrasKey = "MvxLaunchData";

        /// <summary>The intent extra that carries the key of an already built view model.</summary>
        public const string SubViewModelKey = "MvxSubViewModelKey";

        private static IMvxAndroidActivityLifetimeListener Listener
            => Mvx.IoCProvider.TryResolve<IMvxAndroidActivityLifetimeListener>(out var listener) ? listener : null;

        /// <summary>
        /// Makes sure the app's setup ran, tells the lifetime listener, gives the view its view
        /// model (the one the navigation built, else one loaded from the launch request, else
        /// one of the view's own view-model type; none for a splash screen) and reports
        /// ViewCreated.
        /// </summary>
        public static void OnViewCreate(this IMvxAndroidView view, Activity activity, Bundle bundle)
        {
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(activity.ApplicationContext).EnsureInitialized();
            Listener?.OnCreate(activity, bundle);
            if (view.ViewModel == null)
            {
                var viewModel = LoadViewModel(view, activity);
                if (viewModel != null)
                {
                    view.ViewModel = viewModel;
                }
            }
            view.ViewModel?.ViewCreated();
        }

        public static void OnViewStart(this IMvxAndroidView view, Activity activity)
        {
            Listener?.OnStart(activity);
            view.ViewModel?.ViewAppearing();
        }

        public static void OnViewRestart(this IMvxAndroidView view, Activity activity)
        {
            Listener?.OnRestart(activity);
        }

        public static void OnViewResume(this IMvxAndroidView view, Activity activity)
        {
            Listener?.OnResume(activity);
            view.ViewModel?.ViewAppeared();
        }

        public static void OnViewPause(this IMvxAndroidView view, Activity activity)
        {
            view.ViewModel?.ViewDisappearing();
            Listener?.OnPause(activity);
        }

        public static void OnViewStop(this IMvxAndroidView view, Activity activity)
        {
            view.ViewModel?.ViewDisappeared();
            Listener?.OnStop(activity);
        }

        /// <summary>
        /// Tells the listener, reports ViewDestroy (finishing when the activity finishes) and
        /// removes the view's bindings.
        /// </summary>
        public static void OnViewDestroy(this IMvxAndroidView view, Activity activity)
        {
            Listener?.OnDestroy(activity);
            view.ViewModel?.ViewDestroy(activity.IsFinishing);
            view.BindingContext?.ClearAllBindings();
        }

        public static void OnViewNewIntent(this IMvxAndroidView view, Activity activity)
        {
            Listener?.OnViewNewIntent(activity);
        }

        private static IMvxViewModel LoadViewModel(IMvxAndroidView view, Activity activity)
        {
            // A splash screen has no view model of its own.
            if (view is MvxSplashScreenActivity)
            {
                return null;
            }
            var intent = activity.Intent;
            if (intent != null)
            {
                var key = intent.GetIntExtra(SubViewModelKey, 0);
                if (key != 0 && Mvx.IoCProvider.TryResolve<IMvxChildViewModelCache>(out var cache) && cache.Exists(key))
                {
                    var cached = cache.Get(key);
                    cache.Remove(key);
                    return cached;
                }

                var json = intent.GetStringExtra(ExtrasKey);
                if (!string.IsNullOrEmpty(json) && Mvx.IoCProvider.TryResolve<IMvxNavigationSerializer>(out var serializer))
                {
                    var request = serializer.Serializer.DeserializeObject<MvxViewModelRequest>(json);
                    return Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(request, null);
                }
            }

            var viewModelType = FindAssociatedViewModelType(view.GetType());
            if (viewModelType == null)
            {
                return null;
            }
            try
            {
                return Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(new MvxViewModelRequest(viewModelType), null);
            }
            catch (Exception exception)
            {
                MvxLog.Instance.ErrorException("No view model could be built for {0}", exception, view.GetType().Name);
                return null;
            }
        }

        /// <summary>
        /// The concrete view-model type a view declares through its most derived ViewModel property.
        /// </summary>
        public static Type FindAssociatedViewModelType(Type viewType)
        {
            for (var type = viewType; type != null; type = type.BaseType)
            {
                var property = type.GetProperty("ViewModel", BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (property != null)
                {
                    var candidate = property.PropertyType;
                    if (candidate != typeof(IMvxViewModel) && typeof(IMvxViewModel).IsAssignableFrom(candidate) && !candidate.IsAbstract && !candidate.IsInterface)
                    {
                        return candidate;
                    }
                    if (candidate == typeof(IMvxViewModel))
                    {
                        return null;
                    }
                }
            }
            return null;
        }
    }
}
