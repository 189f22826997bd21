/*
 * Removes entries from the starred list on the server and, on success, from local starred data,
 * then refreshes the starred listing.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Entry.Star;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Mobile.Core.Operation
{
	public class UnstarEntriesOperation : ConcurrentOperation
	{
		public Entry[] Entries { get; set; }

		public static UnstarEntriesOperation UnstarEntries(Entry[] entries)
		{
			var operation = new UnstarEntriesOperation
			{
				Entries = entries
			};
			operation.AddToDefaultQueue();

			return operation;
		}

		protected override void Start()
		{
			// The entry IDs are sent together with an empty page list.
			var ws = new RemoveEntriesFromStarredWS
			{
				RequestData = new RemoveEntriesFromStarredRequest
				{
					entryIDs = this.Entries.Select(entry => entry.Entity.EntryID).ToList(),
					entryPages = new List<int>(),
				}
			};

			ws.AddResponseCallback(delegate (IWebService<RemoveEntriesFromStarredResponse> response)
			{
				// Local starred data, the starred listing and the toast change only when the
				// request succeeded and a repository is still logged in.
				if (!response.HasError && Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn)
				{
					Mvx.IoCProvider.Resolve<IEntryManager>().RemoveStarredEntries(this.Entries.Select(entry => entry.Entity.EntryID).ToArray());
					Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(Model.BusinessLayer.Listing.Entry.StarredListing.ListingId);
					this.ShowToast(Strings.MSG_ITEM_REMOVED_STAR, ToastType.Remove, ToastDuration.Long);
				}

				// The operation ends in every case, including a failed request, which shows no
				// error.
				IsDone = true;
			});

			ws.Send();
		}
	}
}
