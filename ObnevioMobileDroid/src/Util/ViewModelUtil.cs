/*
 * Finds which view model is on screen and which entry it shows, so that, through IViewModelUtil,
 * core code can tell whether an entry is already open. Pane lookups read the static
 * MainActivity.InstanceMainActivity and its TopLeft and TopRight fragments. Other screens are
 * found through the current top activity resolved from the MvvmCross IoC container.
 * ShouldShowEntry uses whichever of the two paths applies.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Document;
using Obnevio.Mobile.Droid.View;
using Obnevio.Mobile.Droid.View.Base;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Droid.Util
{
    public class ViewModelUtil : IViewModelUtil
    {
        /// <summary>
        /// Only folder listing and document view models carry an entry id; any other view model, or
        /// null, yields 0. As a result, an entryId of 0 matches a pane showing neither kind.
        /// </summary>
        public int GetEntryIdFromController(IMvxViewModel vm)
        {
            if (vm is FolderListingViewModel)
            {
                return (vm as FolderListingViewModel).Entry.Entity.EntryID;
            }
            else if (vm is DocumentViewModel)
            {
                return (vm as DocumentViewModel).Entry.Entity.EntryID;
            }
            return 0;
        }
        /// <summary>
        /// Each link of the chain is null-checked, so a missing activity, pane or fragment yields
        /// null instead of throwing; GetTopLeftViewModel follows the same pattern.
        /// </summary>
        public IMvxViewModel GetTopRightViewModel()
        {
            if (MainActivity.InstanceMainActivity != null && MainActivity.InstanceMainActivity.TopRight != null && MainActivity.InstanceMainActivity.TopRight.Fragment != null)
            {
                return MainActivity.InstanceMainActivity.TopRight.Fragment.ViewModel;
            }
            return null;
        }
        public IMvxViewModel GetTopLeftViewModel()
        {
            if (MainActivity.InstanceMainActivity != null && MainActivity.InstanceMainActivity.TopLeft != null && MainActivity.InstanceMainActivity.TopLeft.Fragment != null)
            {
                return MainActivity.InstanceMainActivity.TopLeft.Fragment.ViewModel;
            }
            return null;
        }
        /// <summary>
        /// With MainActivity on top, the right pane counts as the top view. A FragmentContainerView
        /// gives its current fragment's view model, or null if there is no fragment, and any other
        /// BaseView gives its own view model.
        /// </summary>
        public IMvxViewModel GetTopViewModel()
        {
            var topActivity = global::MvvmCross.Mvx.IoCProvider.Resolve<global::MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>().Activity;
            if (topActivity is MainActivity)
            {
                return GetTopRightViewModel();
            }
            else if (topActivity is FragmentContainerView)
            {
                return (topActivity as FragmentContainerView).CurrentFragment?.ViewModel;
            }
            else if (topActivity is BaseView)
            {
                return (topActivity as BaseView).ViewModel;
            }
            return null;
        }
        /// <summary>
        /// Returns false when the entry is already displayed, and true otherwise, including when no
        /// screen can be inspected.
        /// </summary>
        public bool ShouldShowEntry(int entryId)
        {
            // While the MainActivity instance exists, only its two panes are checked, and the
            // current top activity is not consulted.
            if (MainActivity.InstanceMainActivity != null)
            {
                // The pane and its fragment are both null-checked before the fragment is read.
                if (MainActivity.InstanceMainActivity.TopRight != null && MainActivity.InstanceMainActivity.TopRight.Fragment != null && GetEntryIdFromController(MainActivity.InstanceMainActivity.TopRight.Fragment.ViewModel) == entryId)
                {
                    return false;
                }
                else if (MainActivity.InstanceMainActivity.TopLeft != null && MainActivity.InstanceMainActivity.TopLeft.Fragment != null && GetEntryIdFromController(MainActivity.InstanceMainActivity.TopLeft.Fragment.ViewModel) == entryId)
                {
                    return false;
                }
            }
            else
            {
                // The top view model comes from the IoC-registered IViewModelUtil rather than from
                // this instance, and it is resolved twice: once for the type test and once to read
                // the id.
                if (global::MvvmCross.Mvx.IoCProvider.Resolve<IViewModelUtil>().GetTopViewModel() is DocumentViewModel)
                {
                    if ((global::MvvmCross.Mvx.IoCProvider.Resolve<IViewModelUtil>().GetTopViewModel() as DocumentViewModel).Entry.Entity.EntryID == entryId)
                    {
                        return false;
                    }
                    return true;
                }
                // For a screen that is not a document, the top MvxActivity's view model goes
                // through GetEntryIdFromController, so a folder listing with the same id also
                // counts as already shown.
                var activity = global::MvvmCross.Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
                if (activity.Activity is MvxActivity)
                {
                    return !(GetEntryIdFromController((activity.Activity as MvxActivity).ViewModel) == entryId);
                }
            }
            return true;
        }
    }
}
