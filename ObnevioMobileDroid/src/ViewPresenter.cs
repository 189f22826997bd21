/*
 * A custom MvvmCross presenter. Show sends most content view models to MainActivity when no
 * instance of it exists. It does this either by starting MainActivity with the request serialized
 * in the "firstrequest" extra, or by queuing a retry while MainActivity is starting. Fragment
 * requests are offered to the current activity if it is an IFragmentContainer; otherwise they open
 * in a new FragmentContainerView activity with the request in the "request" extra. View model
 * instances from instance requests are cached statically by type, so the fragment built later can
 * claim them once through GetFragmentViewModel.
 */
using System;
using Android.App;
using Android.Content;
using MvvmCross.ViewModels;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Attributes;
using MvvmCross.Platforms.Android.Presenters;
using System.Collections.Generic;
using System.Reflection;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android;
using MvvmCross.Views;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.ViewModel.Upload;
using Obnevio.Mobile.Core.ViewModel.Forms;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Droid.View;
using Obnevio.Mobile.Droid.View.Base;
using Obnevio.Mobile.Core.ViewModel;

namespace Obnevio.Mobile.Droid
{
    public class ViewPresenter : MvxAndroidViewPresenter
    {
        /// <summary>
        /// While this is true, matching requests are queued in MainActivity.InitActions instead of
        /// starting a second MainActivity.
        /// </summary>
        public static bool IsMainActivityInitializing = false;

        /// <summary>
        /// Holds the type cached by the last cacheFragmentViewModel call and the view model it
        /// replaced, so restorePreviousFragmentViewModel can undo that call. The key is null after
        /// a non-instance request.
        /// </summary>
        private KeyValuePair<Type, MvxViewModel> _lastVm;

        public ViewPresenter(IEnumerable<Assembly> androidViewAssemblies)
            : base(androidViewAssemblies)
        {

        }

        /// <summary>
        /// Try to get the viewModel for the fragment with the given type
        /// </summary>
        /// <param name="type">Type.type of the fagment</param>
        /// <returns>MvxViewModel. Found view model if it there is existing.Otherwise null</returns>
        public static MvxViewModel GetFragmentViewModel(Type type)
        {

            // A lookup is one-shot: the view model is removed on read, so a second call for the
            // same type returns null until another request caches it again.
            if (_vmDict.Count == 0 || !_vmDict.ContainsKey(type))
            {
                return null;
            }

            MvxViewModel vm = _vmDict[type];

            //Remove vm from list after it is used
            _vmDict.Remove(type);

            return vm;
        }


        /// <summary>
        /// Static, so it is shared by all presenter instances. There is one slot per concrete view
        /// model type, and a newer request overwrites a pending one.
        /// </summary>
        private static Dictionary<Type, MvxViewModel> _vmDict = new Dictionary<Type, MvxViewModel>();


        public override Task<bool> Show(MvxViewModelRequest request)
        {
            // Each instance request is cached up front, whichever branch later handles it.
            cacheFragmentViewModel(request);

            // Used as the context for starting activities. It may be null: MainActivity is then
            // started from the application context, and a fragment goes to the base presenter.
            Activity currentActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

            //For error fixing of wrong screen orientation
            if (BaseApp.Platform == PlatformType.Android &&
                request.ViewModelType.IsSubclassOf(typeof(ContentViewModel)) &&
                !request.ViewModelType.IsSubclassOf(typeof(BaseCameraViewModel)) &&
                !request.ViewModelType.IsSubclassOf(typeof(PhotoPickerViewModel)) &&
                request.ViewModelType != typeof(SignatureViewModel) &&
                request.ViewModelType != typeof(FormViewModel) &&
                View.MainActivity.InstanceMainActivity == null)
            {
                //Don't handle intent again if MainActivity is initializing
                if (IsMainActivityInitializing)
                {
                    // The queued action reruns Show with the same request when MainActivity runs
                    // its InitActions.
                    Action handleIntent = () =>
                    {
                        Show(request);
                    };
                    MainActivity.InitActions.Add(handleIntent);
                }
                else
                {
                    // Android needs the NewTask flag to start an activity from a non-activity
                    // context such as the application context.
                    Context context = currentActivity ?? Application.Context;
                    Intent intent = new Intent(context, typeof(MainActivity));
                    if (currentActivity == null)
                        intent.AddFlags(ActivityFlags.NewTask);
                    string json = Mvx.IoCProvider.Resolve<IMvxNavigationSerializer>().Serializer.SerializeObject(request);
                    intent.PutExtra("firstrequest", json);
                    IsMainActivityInitializing = true;
                    context.StartActivity(intent);
                }
                // This second cache call stores the same instance again. For view model A in an
                // empty cache, _lastVm goes from (type, null) after the first call to (type, A)
                // after this one.
                cacheFragmentViewModel(request);
                return Task.FromResult(true);
            }

            var viewType = request.ViewModelType;
            // A null ViewModelType is reported as a null request.
            if (viewType == null)
                throw new ArgumentNullException(nameof(request));

            // Maps the view model type to its registered view type, which decides between the
            // fragment path and the base presenter.
            var viewTypeToBeResolved = Mvx.IoCProvider.Resolve<IMvxViewsContainer>().GetViewType(viewType);
            if (viewTypeToBeResolved.IsSubclassOf(typeof(AndroidX.Fragment.App.Fragment)))
            {
                // When the current container accepts the request, it shows the fragment itself and
                // no new activity is started.
                if (currentActivity is IFragmentContainer
                    && (currentActivity as IFragmentContainer).ShouldIntercept(request))
                {
                    cacheFragmentViewModel(request);
                    return Task.FromResult(true);
                }

                System.Type x = typeof(FragmentContainerView);
                // Any other fragment gets a new FragmentContainerView activity, with the
                // serialized request in the "request" extra.
                // With no current activity, the fragment request falls through to the base
                // presenter.
                if (currentActivity != null)
                {
                    Android.Content.Intent intent = new Intent(currentActivity, x);
                    string value = Mvx.IoCProvider.Resolve<IMvxNavigationSerializer>().Serializer.SerializeObject(request);
                    intent.PutExtra("request", value);
                    // The new FragmentContainerView activity receives the serialized request in
                    // its "request" extra.
                    currentActivity.StartActivity(intent);
                    cacheFragmentViewModel(request);
                    return Task.FromResult(true);
                }
            }

            // Activities, plus fragments when no activity is current, fall through to MvvmCross's
            // default handling.
            return base.Show(request);
        }

        public override MvxBasePresentationAttribute CreatePresentationAttribute(Type viewModelType, Type viewType)
        {
            // DialogFragment is tested before Fragment because a DialogFragment is also a Fragment
            // and would otherwise get the plain fragment attribute.
            if (viewType.IsSubclassOf(typeof(AndroidX.Fragment.App.DialogFragment)))
            {
                return new MvxDialogFragmentPresentationAttribute
                {
                    ViewType = viewType,
                    ViewModelType = viewModelType
                };
            }

            if (viewType.IsSubclassOf(typeof(AndroidX.Fragment.App.Fragment)))
            {
                // Fragments are placed in the Android content view of the activity for the current
                // activity's view model type.
                var attr = new MvxFragmentPresentationAttribute(GetCurrentActivityViewModelType(), Android.Resource.Id.Content, false);
                attr.ViewType = viewType;
                attr.ViewModelType = viewModelType;
                return attr;
            }

            if (viewType.IsSubclassOf(typeof(Activity)))
            {
                return new MvxActivityPresentationAttribute
                {
                    ViewType = viewType,
                    ViewModelType = viewModelType
                };
            }
            // View types that are neither fragments nor activities get no presentation attribute.
            return null;
        }

        /// <summary>
        /// Cache the viewModel for fragment
        /// </summary>
        /// <param name="request"></param>
        private void cacheFragmentViewModel(MvxViewModelRequest request)
        {
            // The record is reset first, so a non-instance request leaves nothing to restore.
            _lastVm = new KeyValuePair<Type, MvxViewModel>(null, null);
            if (request is MvxViewModelInstanceRequest)
            {
                MvxViewModel vm = ((MvxViewModelInstanceRequest)request).ViewModelInstance as MvxViewModel;

                MvxViewModel existingVM = null;

                if (_vmDict.ContainsKey(vm.GetType()))
                {
                    existingVM = _vmDict[vm.GetType()];
                }

                //Cache the view model
                _vmDict[vm.GetType()] = vm;
                // Records the type and the view model that was replaced, which is null when none
                // was cached.
                _lastVm = new KeyValuePair<Type, MvxViewModel>(vm.GetType(), existingVM);
            }
        }

        /// <summary>
        /// Undoes the last cacheFragmentViewModel call: it puts back the replaced view model, or
        /// removes the entry when nothing was replaced.
        /// </summary>
        private void restorePreviousFragmentViewModel()
        {
            if (_lastVm.Key != null) 
            {
                //if _lastVm.Value was null, remove fragment viewModel from cache
                if (_lastVm.Value != null)
                {
                    _vmDict[_lastVm.Key] = _lastVm.Value;
                }
                else
                {
                    _vmDict.Remove(_lastVm.Key);
                }
            }
        }
    }
}
