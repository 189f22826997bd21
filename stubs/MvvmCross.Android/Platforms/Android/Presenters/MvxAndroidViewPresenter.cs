// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Presenters.MvxAndroidViewPresenter (namespace MvvmCross.Platforms.Android.Presenters).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using AndroidX.Fragment.App;
using Fragment = AndroidX.Fragment.App.Fragment;
using DialogFragment = AndroidX.Fragment.App.DialogFragment;
using MvvmCross.Exceptions;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Presenters.Attributes;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Android.Presenters
{
    /// <summary>
    /// Shows a view model by the presentation attribute of its view (read from the view class,
    /// else made by CreatePresentationAttribute): an activity is started with an intent that
    /// carries the built view model (or the serialized request); a fragment is put into the
    /// host activity's container; a dialog fragment is shown over the current activity. Closing
    /// finishes the activity or removes the fragment that shows the view model.
    /// </summary>
    public class MvxAndroidViewPresenter : IMvxAndroidViewPresenter
    {
        private readonly Dictionary<Type, Func<MvxPresentationHint, Task<bool>>> _hintHandlers = new Dictionary<Type, Func<MvxPresentationHint, Task<bool>>>();

        public MvxAndroidViewPresenter(IEnumerable<Assembly> androidViewAssemblies)
        {
            AndroidViewAssemblies = androidViewAssemblies?.ToList() ?? new List<Assembly>();
        }

        protected IEnumerable<Assembly> AndroidViewAssemblies { get; }

        protected virtual Activity CurrentActivity
            => Mvx.IoCProvider.TryResolve<IMvxAndroidCurrentTopActivity>(out var top) ? top.Activity : null;

        protected virtual IMvxViewsContainer ViewsContainer => Mvx.IoCProvider.Resolve<IMvxViewsContainer>();

        public virtual Task<bool> Show(MvxViewModelRequest request)
        {
            var attribute = GetPresentationAttribute(request);
            switch (attribute)
            {
                case MvxDialogFragmentPresentationAttribute dialog:
                    return ShowDialogFragment(dialog.ViewType, dialog, request);
                case MvxFragmentPresentationAttribute fragment:
                    return ShowFragment(fragment.ViewType, fragment, request);
                case MvxActivityPresentationAttribute activity:
                    return ShowActivity(activity.ViewType, activity, request);
                default:
                    throw new MvxException("No presentation for {0}", request.ViewModelType?.Name);
            }
        }

        /// <summary>
        /// The attribute on the view class, else the one CreatePresentationAttribute makes.
        /// </summary>
        public virtual MvxBasePresentationAttribute GetPresentationAttribute(MvxViewModelRequest request)
        {
            var viewType = ViewsContainer.GetViewType(request.ViewModelType);
            var attribute = viewType.GetCustomAttributes(typeof(MvxBasePresentationAttribute), true)
                .OfType<MvxBasePresentationAttribute>()
                .FirstOrDefault();
            if (attribute == null)
            {
                attribute = CreatePresentationAttribute(request.ViewModelType, viewType);
            }
            if (attribute != null)
            {
                attribute.ViewType = attribute.ViewType ?? viewType;
                attribute.ViewModelType = attribute.ViewModelType ?? request.ViewModelType;
            }
            return attribute;
        }

        public virtual MvxBasePresentationAttribute CreatePresentationAttribute(Type viewModelType, Type viewType)
        {
            if (typeof(DialogFragment).IsAssignableFrom(viewType))
            {
                return new MvxDialogFragmentPresentationAttribute { ViewType = viewType, ViewModelType = viewModelType };
            }
            if (typeof(Fragment).IsAssignableFrom(viewType))
            {
                return new MvxFragmentPresentationAttribute(GetCurrentActivityViewModelType()) { ViewType = viewType, ViewModelType = viewModelType };
            }
            return new MvxActivityPresentationAttribute { ViewType = viewType, ViewModelType = viewModelType };
        }

        /// <summary>
        /// The view-model type of the activity now on top (null when it has none).
        /// </summary>
        protected Type GetCurrentActivityViewModelType()
        {
            return (CurrentActivity as IMvxAndroidView)?.ViewModel?.GetType();
        }

        protected virtual Task<bool> ShowActivity(Type viewType, MvxActivityPresentationAttribute attribute, MvxViewModelRequest request)
        {
            var context = (Context)CurrentActivity ?? Application.Context;
            var intent = CreateIntentForRequest(context, viewType, request);
            if (CurrentActivity == null)
            {
                intent.AddFlags(ActivityFlags.NewTask);
            }
            context.StartActivity(intent);
            return Task.FromResult(true);
        }

        /// <summary>
        /// An intent for the view: a built view model travels by a key into the child view-model
        /// cache; a request without one travels serialized.
        /// </summary>
        protected virtual Intent CreateIntentForRequest(Context context, Type viewType, MvxViewModelRequest request)
        {
            var intent = new Intent(context, viewType);
            if (request is MvxViewModelInstanceRequest instanceRequest && instanceRequest.ViewModelInstance != null)
            {
                var key = Mvx.IoCProvider.Resolve<IMvxChildViewModelCache>().Cache(instanceRequest.ViewModelInstance);
                intent.PutExtra(MvxAndroidViewExtensions.SubViewModelKey, key);
            }
            else
            {
                var serializer = Mvx.IoCProvider.Resolve<IMvxNavigationSerializer>();
                intent.PutExtra(MvxAndroidViewExtensions.ExtrasKey, serializer.Serializer.SerializeObject(request));
            }
            return intent;
        }

        protected virtual Task<bool> ShowFragment(Type viewType, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            var host = CurrentActivity as FragmentActivity;
            if (host == null)
            {
                throw new MvxException("No fragment-hosting activity is on top to show {0}", viewType.Name);
            }
            var fragment = CreateFragment(viewType, request);
            var transaction = host.SupportFragmentManager.BeginTransaction();
            transaction.Replace(attribute.FragmentContentId, fragment, attribute.Tag ?? viewType.Name);
            if (attribute.AddToBackStack)
            {
                transaction.AddToBackStack(attribute.Tag ?? viewType.Name);
            }
            transaction.Commit();
            return Task.FromResult(true);
        }

        protected virtual Task<bool> ShowDialogFragment(Type viewType, MvxDialogFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            var host = CurrentActivity as FragmentActivity;
            if (host == null)
            {
                throw new MvxException("No fragment-hosting activity is on top to show {0}", viewType.Name);
            }
            var dialog = (DialogFragment)CreateFragment(viewType, request);
            dialog.Cancelable = attribute.Cancelable;
            dialog.Show(host.SupportFragmentManager, attribute.Tag ?? viewType.Name);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Builds the fragment and hands it the request's view model (loading one for a request
        /// that carries none).
        /// </summary>
        protected virtual Fragment CreateFragment(Type viewType, MvxViewModelRequest request)
        {
            var fragment = (Fragment)Activator.CreateInstance(viewType);
            if (fragment is IMvxView view)
            {
                var viewModel = (request as MvxViewModelInstanceRequest)?.ViewModelInstance
                    ?? Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(request, null);
                view.ViewModel = viewModel;
            }
            return fragment;
        }

        public virtual Task<bool> ChangePresentation(MvxPresentationHint hint)
        {
            if (hint == null)
            {
                return Task.FromResult(false);
            }
            Func<MvxPresentationHint, Task<bool>> handler;
            lock (_hintHandlers)
            {
                _hintHandlers.TryGetValue(hint.GetType(), out handler);
            }
            if (handler != null)
            {
                return handler(hint);
            }
            if (hint is MvxClosePresentationHint close)
            {
                return Close(close.ViewModelToClose);
            }
            return Task.FromResult(false);
        }

        public void AddPresentationHintHandler<THint>(Func<THint, Task<bool>> action) where THint : MvxPresentationHint
        {
            lock (_hintHandlers)
            {
                _hintHandlers[typeof(THint)] = hint => action((THint)hint);
            }
        }

        /// <summary>
        /// Removes the fragment that shows the view model from the top activity, or else finishes
        /// the activity that shows it. A dialog fragment is found by the tag this presenter shows
        /// it under (its view type's name), as MvvmCross finds it: one the app showed under a tag
        /// of its own stays.
        /// </summary>
        public virtual Task<bool> Close(IMvxViewModel viewModel)
        {
            var activity = CurrentActivity;
            if (activity is FragmentActivity host)
            {
                foreach (var fragment in host.SupportFragmentManager.Fragments)
                {
                    if (fragment is IMvxView view && ReferenceEquals(view.ViewModel, viewModel))
                    {
                        if (fragment is DialogFragment dialog)
                        {
                            if (dialog.Tag != dialog.GetType().Name)
                            {
                                return Task.FromResult(false);
                            }
                            dialog.DismissAllowingStateLoss();
                        }
                        else
                        {
                            host.SupportFragmentManager.BeginTransaction().Remove(fragment).Commit();
                        }
                        return Task.FromResult(true);
                    }
                }
            }

            if (activity is IMvxView activityView && ReferenceEquals(activityView.ViewModel, viewModel))
            {
                activity.Finish();
                return Task.FromResult(true);
            }
            return Task.FromResult(false);
        }
    }
}
