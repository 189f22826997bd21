/*
 * Presents the upload queue as an entry listing. Pause state and the all-uploaded flag are read
 * from the upload queue manager on each access, and pause changes are written straight to it.
 * Swipe, checkboxes and long-click are turned off. After each listing update, the all-uploaded
 * flag is re-raised, but only while a repository login is active.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.ViewModel.Listing;
using MvvmCross;
using MvvmCross.Navigation;
using System;

namespace Obnevio.Mobile.Core.ViewModel.Listing
{
    public class UploadListingViewModel : EntryListingViewModel<UploadListing>
    {

        public override string EmptyString
        {
            get
            {
                return Core.Resources.Strings.UI_EMPTY_UPLOADS;
            }
        }

        public bool IsPaused
        {
            get
            {
                // Resolved on every access, so the value always reflects the manager's current
                // pause state rather than a cached copy.
                return Mvx.IoCProvider.Resolve<IUploadQueueManager>().IsPaused;
            }

            set
            {
                Mvx.IoCProvider.Resolve<IUploadQueueManager>().IsPaused = value;
            }
        }

        public string Title
        {
            get
            {
                return Core.Resources.Strings.UI_RECENT_UPLOADS;
            }
        }

        public override void RaiseToolbarPropertyChanged()
        {
            // The toolbar binds only to the pause state, so that is the one property re-raised.
            RaisePropertyChanged(() => IsPaused);
        }

        /// <summary>
        /// Left empty so a long press on an upload entry has no effect.
        /// </summary>
        public override void EntryLongClick(int pos)
        {
        }

        public UploadListingViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
            // The listener is hooked at construction, before any Initialize runs.
            InitListener();
            IsUploadsHighlighted = true;
        }

        protected override void ViewModelDidDisappear()
        {
            OnCloseView(false, false);
        }

        protected override void OnListingUpdated(EventArgs e)
        {
            base.OnListingUpdated(e);
            // Without a repository login, the all-uploaded indicator is not refreshed after
            // updates.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn) {
                RaisePropertyChanged(() => AllDocumentsUploaded);
            }
        }

        public bool AllDocumentsUploaded
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IUploadQueueManager>().AreAllDocumentsUploaded;
            }
        }

        public override bool CanEntrySwipe
        {
            get { return false; }
        }

        public override bool ShouldShowCheckbox
        {
            get
            {
                return false;
            }
        }

        public override string ID
        {
            // Fixed identifier for this listing, paired with the Upload listing type below.
            get { return "Upload"; }
        }

        public override EntryListingType Type
        {
            get { return EntryListingType.Upload; }
        }
    }
}
