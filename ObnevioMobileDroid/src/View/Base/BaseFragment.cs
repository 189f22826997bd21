/*
 * Base for MvvmCross dialog fragments used as panels: it carries settable placement, container,
 * request and menu-owner properties, and passes lifecycle steps outward through two events and
 * inward to a BaseViewModel through DidAppear and DidDisappear. IsActive is true between OnResume
 * and OnPause. The virtual members give default answers for going back and closing, which
 * subclasses override. The permission check picks its API by device level and target SDK, and
 * reads the target SDK once and caches it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using Android.OS;
using Android.Runtime;
using Android.Widget;

using Obnevio.Mobile.Core.ViewModel;

using MvvmCross.ViewModels;
using MvvmCross.Droid.Support.V4;
using Android.Content.PM;
using SlidingMenuSharp;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Base;
using AndroidX.Fragment.App;
using AndroidX.Core.Content;

namespace Obnevio.Mobile.Droid.View.Base
{
    public abstract class BaseFragment : MvxDialogFragment, IPanelFragment
    {
        /// <summary>
        /// Target SDK of the installed package, filled in by SetTargetSdkVersion; the enum default
        /// 0 means it has not been read yet.
        /// </summary>
        protected BuildVersionCodes TargetSdkVersion;
        public event EventHandler OnActivityCreatedCalled;
        public event EventHandler OnResumeCalled;

        protected BaseFragment() : base()
        {
            this.AddEventListeners();
        }

        /// <summary>
        /// Subscribers to OnActivityCreatedCalled run before the base handling. After that, the
        /// menu owner's menu, if there is one, is put into full-screen touch mode.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            OnActivityCreatedCalled.Raise(this);
            base.OnActivityCreated(savedInstanceState);
            if (MenuOwner?.Menu != null)
            {
                MenuOwner.Menu.TouchModeAbove = TouchMode.Fullscreen;
            }
        }


        /// <summary>
        /// Tags a fragment class with a stack id; the business process fragments pass the same
        /// constant that their StackId override returns.
        /// </summary>
        [AttributeUsage(AttributeTargets.Class)]
        public class PanelAttribute : Attribute
        {
            public string StackId { get; private set; }

            public PanelAttribute(string stackid)
            {
                StackId = stackid;
            }
        }

       
        /// <summary>
        /// Empty unless a subclass overrides it with its panel identifier.
        /// </summary>
        public virtual string StackId => string.Empty;

        public virtual MvxViewModelRequest Request { get; set; }
        public virtual FrameLayout Container { get; set; }
        public virtual FragmentPlacement Placement { get; set; }
        public IFragmentContainer ParentContainer { get; set; }

        public IMenuOwner MenuOwner { get; set; }
        public bool ShouldPreserveViewModel { get; set; }
       

       

        /// <summary>
        /// Lets a fragment class declare the orientation support it needs when full screen,
        /// separately for phones and tablets.
        /// </summary>
        [AttributeUsage(AttributeTargets.Class)]
        public class FullScreenFragmentOrientation : Attribute
        {
            public FullScreenFragmentOrientationSupport PhoneRequirement { get; set; }

            public FullScreenFragmentOrientationSupport TabletRequirement { get; set; }
        }
        public void CallOnResumeCalled()
        {
            OnResumeCalled.Invoke(this, EventArgs.Empty);
        }
        protected bool IsActive { get; set; }

        /// <summary>
        /// The resume event is raised only when it has subscribers. IsActive is set before the base
        /// call, and the view model is told it appeared only when it is a BaseViewModel.
        /// </summary>
        public override void OnResume()
        {
            if (OnResumeCalled != null)
            {
                CallOnResumeCalled();

            }
            IsActive = true;
            base.OnResume();
            (this.ViewModel as BaseViewModel)?.DidAppear();
        }

        /// <summary>
        /// Reverse order of OnResume: the base pause runs first, then the flag is cleared and the
        /// view model is told it disappeared.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();
            IsActive = false;
            (this.ViewModel as BaseViewModel)?.DidDisappear();
        }

        public virtual bool HandleGoBack()
        {
            return false;
        }

        public virtual bool IsAnimFadeIn()
        {
            return false;
        }

        public virtual void DismissFocus()
        {
        }

        public virtual bool CanBePushedIntoRightPanel()
        {
            return false;
        }

        public virtual async Task<bool> ConfirmToCloseAsync()
        {
            return await Task.FromResult(true);
        }

        public virtual async Task<bool> CloseAllPanelsAsync()
        {
            return await Task.FromResult(true);
        }

        #region SDK Compatible

        /// <summary>
        /// Queries the package manager only while the cached value is still 0. If the lookup throws
        /// NameNotFoundException, the value stays 0 and the next call tries again.
        /// </summary>
        protected void SetTargetSdkVersion()
        {
            try
            {
                if (TargetSdkVersion == 0)
                {
                    PackageInfo info = this.Context.PackageManager.GetPackageInfo(this.Context.PackageName, 0);
                    TargetSdkVersion = info.ApplicationInfo.TargetSdkVersion;
                }
            }
            catch (PackageManager.NameNotFoundException)
            {
            }
        }

        public bool SelfPermissionGranted(string permission)
        {
            // For Android < Android M, self permissions are always granted.
            SetTargetSdkVersion();
            bool result = true;

            // Example: on a device below API 23, result stays true and no check is made. On API 30
            // with a target of 22, or with a cache left at 0 by a failed lookup, the
            // PermissionChecker branch is used.
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                // targetSdkVersion >= Android M, we can
                // use Context#checkSelfPermission
                if ((int)TargetSdkVersion >= 23)
                {
                    result = Activity.CheckSelfPermission(permission) == Permission.Granted;
                }
                else
                {
                    // targetSdkVersion < Android M, we have to use PermissionChecker
                    result = PermissionChecker.CheckSelfPermission(this.Context, permission) == PermissionChecker.PermissionGranted;
                }
            }

            return result;

        }

        #endregion
    }
}
