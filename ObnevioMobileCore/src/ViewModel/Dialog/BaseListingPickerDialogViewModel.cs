/*
 * Base for picker dialogs whose entries come from a business listing. The subclass supplies the
 * entry view models through Listing, while InternalListing holds the underlying listing, and its
 * Initialized flag drives the loading, empty and content states. RaiseListing re-announces all of
 * those states and then reports the listing change. Entry click and long click do nothing until
 * overridden.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.ViewModel.Listing.Entry;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Listing;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public abstract class BaseListingPickerDialogViewModel<TEntryViewModel, TListing, TResult> : BaseDialogViewModel<TResult> where TEntryViewModel : BaseEntryViewModel where TListing : BaseListing where TResult : BaseDialogResult, new()
    {
        protected TListing InternalListing;
        public abstract IList<TEntryViewModel> Listing { get; }

        #region Events

        public event EventHandler ListingUpdated;
        /// <summary>
        /// With no ListingUpdated subscriber, the Listing property change is raised instead. With a
        /// subscriber, only the event fires and Listing is not re-announced.
        /// </summary>
        protected virtual void OnListingUpdated()
        {
            var handler = ListingUpdated;
            if (handler == null)
            {
                RaisePropertyChanged(() => Listing);
            }
            else
            {
                handler(this, EventArgs.Empty);
            }
        }
        #endregion

        public virtual ICommand EntryClickCommand => new MvxCommand<TEntryViewModel>(EntryClick);
        public virtual ICommand EntryLongClickCommand => new MvxCommand<TEntryViewModel>(EntryLongClick);

        protected virtual void EntryClick(TEntryViewModel entry)
        {

        }

        protected virtual void EntryLongClick(TEntryViewModel entry)
        {
        }

        #region Public methods and props
        //Inialized props
        public virtual bool Initialized => InternalListing != null && InternalListing.Initialized;
        public virtual bool IsLoading => !Initialized;
        /// <summary>
        /// Because || short-circuits, Listing.Count is read only once the listing is initialized;
        /// before that the result is true without touching Listing.
        /// </summary>
        public virtual bool IsEmptyOrNull => !Initialized || Listing.Count == 0;
        public virtual bool InitializedAndEmpty => Initialized && Listing.Count == 0;
        public virtual bool HasContent => Initialized && Listing.Count > 0;
        #endregion
        #region protected helper methods
        /// <summary>
        /// Call after the listing loads or changes so that bindings re-read every derived state
        /// flag before the listing update is reported.
        /// </summary>
        protected virtual void RaiseListing()
        {
            RaisePropertyChanged(() => Initialized);
            RaisePropertyChanged(() => IsLoading);
            RaisePropertyChanged(() => IsEmptyOrNull);
            RaisePropertyChanged(() => HasContent);
            RaisePropertyChanged(() => InitializedAndEmpty);
            OnListingUpdated();
        }
        #endregion
    }
}
