using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Resources;
using MvvmCross;
using MvvmCross.Commands;
using System.Linq;
using Obnevio.Mobile.Core.Operation;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using System.Linq.Expressions;
using System;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    /// <summary>
    /// LibraryPickerDialogEntryViewModel.
    /// </summary>
    public class LibraryPickerDialogEntryViewModel : BasePickerDialogEntryViewModel
    {
        /// <summary>
        /// Gets or sets the Library for this row.
        /// </summary>
        public Library Library { get; set; }
    }

    /// <summary>
    /// LibraryPickerDialogResult.
    /// </summary>
    public class LibraryPickerDialogResult : BasePickerDialogResult<LibraryPickerDialogEntryViewModel>
    {

    }

    /// <summary>
    /// Represents a dialog to pick a library
    /// </summary>
    public class LibraryPickerDialogViewModel : BasePickerDialogViewModel<LibraryPickerDialogEntryViewModel, LibraryPickerDialogResult>
    {
        #region Private fields

        private List<LibraryPickerDialogEntryViewModel> _listing;
        
        /// <summary>
        /// InternalListing. Do not access this unless really necessary.
        ///
        /// Used exclusively to generate and update the public listings.
        /// </summary>
        protected Model.BusinessLayer.Listing.Entry.LibraryList InternalListing;
        #endregion
        #region Constructor

        /// <summary>
        /// Create a new instance of LibraryPickerDialogViewModel
        /// </summary>
        public LibraryPickerDialogViewModel(LibraryPickerAction action)
        {
            // Action must be set before the listing sync so that any binding reading it during the
            // first refresh sees the right mode.
            Action = action;
            if (action == LibraryPickerAction.Add)
            {
                OKText = Strings.UI_ADD;
            }
            Title = Strings.UI_LIBRARY; 
            // The list comes from the shared manager; Refresh only asks the manager to reload, and
            // the UI updates through the Refreshed handler.
            InternalListing = MvvmCross.Mvx.IoCProvider.Resolve<ILibraryListManager>().GetLibraryList();
            // The subscription is removed when the dialog's view is destroyed for good, so the
            // shared list does not keep this dialog alive after it closes.
            InternalListing.Refreshed += ListingRefreshed;
            // Builds rows now in case the shared list was already loaded; otherwise Listing stays
            // null until Refreshed fires.
            SyncListing();
            
        }

        public LibraryPickerAction Action { get; private set; }
        #endregion

        #region RefreshCommnad
        /// <summary>
        /// Refresh Command.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new MvxCommand(Refresh);
            }
        }

        /// <summary>
        /// Create Command
        /// </summary>
        public ICommand CreateCommand
        {
            get
            {
                return new MvxCommand(CreateNewLibrary);
            }
        }

        /// <summary>
        /// Refresh pulls a new item list from the server
        /// </summary>
        protected void Refresh()
        {     
            // Ui actions are performed under the listing refresh event
            MvvmCross.Mvx.IoCProvider.Resolve<ILibraryListManager>().RefreshLibraryList();
        }

        /// <summary>
        /// Create a new library
        /// </summary>
        protected void CreateNewLibrary()
        {
            CreateLibraryOperation.CreateLibrary();
        }
        #endregion

        #region Data handling

        /// <summary>
        /// Gets the list of entries to display.
        /// </summary>
        public override List<LibraryPickerDialogEntryViewModel> Listing
        {
            // Listing is read-only in practice: the setter ignores values, and rows change only
            // through SyncListing.
            get => _listing;
            set
            {

            }
        }

        /// <summary>
        /// Stops listening to the shared list once the dialog's view is gone for good; a view
        /// recreated with this view model keeps the subscription.
        /// </summary>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            if (viewFinishing)
                InternalListing.Refreshed -= ListingRefreshed;
            base.ViewDestroy(viewFinishing);
        }

        /// <summary>
        /// Sync Item
        /// </summary>
        private void ListingRefreshed(object sender, EventArgs args)
        {
            // Rows are rebuilt on refresh, so any earlier selection would point at stale entries
            // and is cleared along with OK.
            OKEnabled = false;
            Result = null;
            SyncListing();
            RaisePropertyChanged(() => InitializedAndEmpty);
            RaisePropertyChanged(() => NotEmptyOrNull);

        }
        /// <summary>
        /// Sync the viewmodel's Listing property with the internallly stored list
        /// object. This involves converting the list to the appropriate items in
        /// Listing.
        /// </summary>
        private void SyncListing()
        {
            RaisePropertyChanged(() => (Initialized));
            // Before the first load Listing is null, not empty, so the view can tell loading apart
            // from an empty list.
            if (!InternalListing.Initialized)
            {
                _listing = null;
                RaiseListing();
                return;
            }
            List<LibraryPickerDialogEntryViewModel> vms = new List<LibraryPickerDialogEntryViewModel>();
            // Uses TotalRows and the indexer, so every row the list reports must be readable by
            // index at this point.
            for (var i = 0; i < InternalListing.TotalRows; i++)
            {
                var vm = new LibraryPickerDialogEntryViewModel()
                {
                    Library = InternalListing[i],
                    Name = InternalListing[i].Entity.Name
                };              
                vms.Add(vm);
            }

            _listing = vms;
            RaiseListing();
        }

        #endregion

        #region Public accessible properties for view consumption
        /// <summary>
        /// Gets if the listing has been acquired from the server
        /// Should be used in lieu of Listing == null because Listing 
        /// may not be null in some cases.
        /// </summary>
        public virtual bool Initialized
        {
            get
            {
                return InternalListing != null && InternalListing.Initialized;
            }
        }

        /// <summary>
        /// Listing is initialized and empty
        /// Should be used in lieu of Listing.Count == 0
        /// because Listing may be null
        /// </summary>
        public bool InitializedAndEmpty
        {
            get
            {
                // True when loaded with no rows, treating a null listing after load as empty.
                return Initialized && (_listing == null || _listing.Count == 0);
            }
        }

        public bool NotEmptyOrNull
        {
            get
            {
                return _listing != null && _listing.Count != 0;
            }
        }
        /// <summary>
        /// Are we acquiring listing
        /// Should be used in lieu of Listing == null because Listing 
        /// may not be null in some cases.
        /// </summary>
        public virtual bool IsLoading
        {
            get
            {
                return !Initialized;
            }
        }
        #endregion

        #region Events

        public event System.EventHandler ListingUpdated;
        /// <summary>
        /// Called when listing updates. Raises the 
        /// OnListingUpdated event.
        /// </summary>
        protected virtual void OnListingUpdated()
        {
            // When a handler is attached it takes the place of the Listing property-change notice,
            // so that handler must refresh the view itself.
            if (ListingUpdated != null)
                ListingUpdated(this, new System.EventArgs());
            else
                RaisePropertyChanged(() => Listing);
        }

        /// <summary>
        /// raise for properties that are not PickerMode sensitive
        /// </summary>
        protected virtual void RaiseListing()
        {
            RaisePropertyChanged(() => Initialized);
            RaisePropertyChanged(() => IsLoading);
            OnListingUpdated();
        }

        public string EmptyString
        {
            get
            {
                return Strings.UI_EMPTY_LIBRARY_IN_PICKER;
            }
        }

        #endregion

    }
}
