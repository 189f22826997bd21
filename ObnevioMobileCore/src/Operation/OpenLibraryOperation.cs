/*
 * Opens a library's entry listing. Start gets the listing for the library's ID from the entry
 * listing manager, with the context's document and folder flags and a name-ascending sort,
 * attaches the library and refreshes it. It then navigates through the supplied callback to the
 * library listing view, passing the listing ID and the IDs to highlight. IsDone is set right after
 * the navigation call.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Listing;
using MvvmCross;
using System;

namespace Obnevio.Mobile.Core.Operation
{
    public class OpenLibraryOperation : ConcurrentOperation
    {
        /// <summary>
        /// Library, Context and ShowViewModel must all be set before Start; the factory sets them
        /// before queuing.
        /// </summary>
        public Library Library { get; set; }
        public Context Context { get; set; }
        public Action<Type, ContentViewModelParameter> ShowViewModel { get; set; }

        public static OpenLibraryOperation OpenLibrary(Library library, Context context, Action<Type, ContentViewModelParameter> showViewModel) {
            var operation = new OpenLibraryOperation { Library = library, Context = context, ShowViewModel = showViewModel };
            operation.AddToDefaultQueue();
            return operation;
        }

        protected override void Start()
        {
            var listing = Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<LibraryListing>(LibraryListing.GetListingID(Library.Entity.Id), Context.ShowDocument, Context.ShowFolder, null, Model.BusinessLayer.Listing.Forms.SortType.Name_Asc_Repo);
            listing.Library = Library;
            listing.RefreshListing();
            // The view gets the listing ID rather than the listing object, plus the child and
            // group IDs to highlight.
            ShowViewModel(typeof(LibraryListingViewModel), new EntryListingViewModelParameter
            {
                ShowDocument = Context.ShowDocument,
                ShowFolder = Context.ShowFolder,
                ListingID = listing.ListingID,
                HighlightedChildId = Context.HighlightChildId,
                HighlightedGroupId = Context.HighlightGroupId
            });
            IsDone = true;
        }
    }
}
