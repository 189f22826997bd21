/*
 * Shows the entries of a single library, using the base entry listing with its context marked as
 * coming from a library. The name and ID are read from the listing's library entity, so
 * InternalListing must be set before either is read. Removing entries is allowed unless the
 * settings are read-only, and it is handed to a remove operation that receives this view model.
 * The hint for an empty list differs between iOS and other platforms.
 */
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Listing.Entry;
using MvvmCross;

namespace Obnevio.Mobile.Core.ViewModel
{
    public class LibraryListingViewModel : EntryListingViewModel<LibraryListing>
    {
        protected override void SetContext(EntryListingViewModelParameter parameter)
        {
            base.SetContext(parameter);
            // The flag is set after the base has built the context, so it is not overwritten.
            Context.IsFromLibrary = true;
        }

        public string LibraryName
        {
            get
            {
                return InternalListing.Library.Entity.Name;
            }
        }

        public override string ID
        {
            get
            {
                // The library entity's Id is turned into a string to serve as this listing's
                // identifier.
                return InternalListing.Library.Entity.Id.ToString();
            }
        }

        public override EntryListingType Type
        {
            get
            {
                return EntryListingType.Library;
            }
        }

        public override bool CanRemoveFromLibrary
        {
            get
            {
                return !Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsReadOnly;
            }
        }

        protected override void RemoveFromLibrary() => RemoveEntriesFromLibraryOperation<LibraryListing>.RemoveEntriesFromLibrary(this);



        public override void RaiseToolbarPropertyChanged()
        {
            // Only the library name is raised, since it is the toolbar value this class adds.
            base.RaisePropertyChanged(() => LibraryName);
        }

        public override string EmptyString
        {
            get
            {
                // Other platforms get the long-press hint, while iOS gets the swipe hint.
                if (BaseApp.Platform != PlatformType.iOS)
                {
                    return Strings.UI_EMPTY_LIBRARY_LONG_PRESS;
                }

                return Strings.UI_EMPTY_LIBRARY_SWIPE;
            }
        }

        public LibraryListingViewModel()
                : base(null)
        {
        }
    }
}
