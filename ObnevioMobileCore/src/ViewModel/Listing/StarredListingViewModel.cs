/*
 * Shows the starred entries by specializing EntryListingViewModel for StarredListing. Move, copy
 * and delete are allowed only when the base allows them and the user settings manager reports
 * IsWSVersion1010AndUp. Typing a name asks the server for that entry's row and scrolls the list to
 * it. After each refresh, selected entries that are no longer starred are deselected.
 */
using System;
 
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Document;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Core.ViewModel.Listing
{
    public class StarredListingViewModel : EntryListingViewModel<StarredListing>
    {
        public StarredListingViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
            InitListener();
        }

        public override string ID => StarredListing.ListingId;

        public override Model.BusinessLayer.Listing.Entry.EntryListingType Type => EntryListingType.Starred;

        public string Title => Resources.Strings.UI_STARRED_TITLE;
        public override string EmptyString => Resources.Strings.UI_EMPTY_STARRED;

        /// <summary>
        /// Each read resolves the settings manager again. The base check runs first, so a false
        /// base value skips the resolve.
        /// </summary>
        public override bool CanMove => base.CanMove && Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1010AndUp;
        public override bool CanCopy => base.CanCopy && Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1010AndUp; 
        public override bool CanDelete => base.CanDelete && Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1010AndUp;

        /// <summary>
        /// The request is not awaited; any scrolling happens later, in the response callback. An
        /// error or a response of 0 does not scroll. Otherwise the returned row minus one becomes
        /// the list position, so a row of 5 scrolls to position 4.
        /// </summary>
        public override void KeyboardCommand(string entryName, int rowHint)
        {
            GetListingRowNumberByNameWS wsObj = new GetListingRowNumberByNameWS()
            {
                RequestData = new GetListingRowNumberByNameWSRequest()
                {
                    listingId = SourceListing.ListingID,
                    entryName = entryName,
                    rowHint = rowHint
                }
            };

            wsObj.AddResponseCallback(res =>
            {
                if (!res.HasError && res.ResponseData != 0)
                {
                    OnScrollListToPosition(new ScollListToPositionEventArgs() { Position = (res.ResponseData - 1) });
                }
            });
            wsObj.Send();
        }

        /// <summary>
        /// The override has an empty body, so calls to it do nothing in this class.
        /// </summary>
        public override void RaiseToolbarPropertyChanged()
        {
        }


        /// <summary>
        /// The base handler runs first, so the refreshed entries are in place before the selection
        /// is checked against their IsStarred values.
        /// </summary>
        protected override void listing_Refreshed(object sender, EventArgs e)
        {
            base.listing_Refreshed(sender, e);

            //Remove any selected while loading entries which are no longer listed
            foreach (var entry in SelectedEntries)
            {
                if(entry.IsStarred == false)
                {
                    ToggleEntrySelection(entry, true);
                }
            }
        }
    }
}
