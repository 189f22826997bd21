/*
 * Shows the recent-entries listing under the fixed RecentListing ID. Move, copy and delete need
 * both the base permission and the user-settings flag named for a web-service version.
 * KeyboardCommand sends an entry name and row hint to a web service, and scrolls the list to the
 * row number the service returns.
 */
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Resources;
using MvvmCross;
using MvvmCross.Navigation;
using System;

namespace Obnevio.Mobile.Core.ViewModel.Listing
{

	public class RecentListingViewModel
		: EntryListingViewModel<RecentListing>
	{
		/// <summary>
		/// The listener is set up in the constructor, before any navigation parameters arrive.
		/// </summary>
		public RecentListingViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
		{
            InitListener();
		}

		#region Properties

		public override string ID
		{
			get
			{
				return RecentListing.ListingId;
			}
		}

		public override EntryListingType Type
		{
			get
			{
				return EntryListingType.Recent;
			}
		}

		public override void RaiseToolbarPropertyChanged()
		{
        }

		public string Title
		{
			get
			{
				return Strings.UI_RECENT_TITLE;
			}
		}

		public override string EmptyString
		{
			get
			{
				return Strings.UI_EMPTY_RECENT;
			}
		}

        #endregion

        #region Overriden methods

        public override bool CanMove
        {
            get
            {
                return base.CanMove && Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1010AndUp;
            }
        }

        /// <summary>
        /// The service returns a 1-based row and zero when there is no match, so a response of 5
        /// scrolls to position 4; errors and zero leave the list unchanged.
        /// </summary>
        public override void KeyboardCommand(string entryName, int rowHint)
        {
            var ws = new GetListingRowNumberByNameWS()
            {
                RequestData = new GetListingRowNumberByNameWSRequest()
                {
                    listingId = this.SourceListing.ListingID,
                    entryName = entryName,
                    rowHint = rowHint
                }
            };

            // The callback runs when the response arrives, after Send has been called.
            ws.AddResponseCallback(res =>
            {
                if (!res.HasError && res.ResponseData != 0)
                    OnScrollListToPosition(new ScollListToPositionEventArgs { Position = res.ResponseData - 1 });
            });

            ws.Send();
        }

        public override bool CanCopy
        {
            get
            {
                return base.CanCopy && Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1010AndUp;
            }
        }

        public override bool CanDelete
        {
            get
            {
                return base.CanDelete && Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1010AndUp;
            }
        }

        #endregion
    }
}
