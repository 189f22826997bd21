/*
 * Stars a set of entries. Their IDs go to the server in one request. After a successful response,
 * and only while the repository is logged in, they are marked starred in the local entry manager,
 * the starred listing is refreshed and a toast is shown. IsDone is set after every response, with
 * or without an error.
 */
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Entry.Star;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;

namespace Obnevio.Mobile.Core.Operation
{

    public class StarEntriesOperation : ConcurrentOperation
    {

        public Entry[] Entries { get; set; }

        public static StarEntriesOperation StarEntries(Entry[] entries)
        {
            var operation = new StarEntriesOperation
            {
                Entries = entries
            };
            operation.AddToDefaultQueue();

            return operation;
        }

        protected override void Start()
        {
            // entryPages is sent as an empty list. The same entry IDs are projected again for the
            // local update after the response.
            var wsStar = new AddEntriesToStarredWS
            {
                RequestData = new AddEntriesToStarredRequest
                {
                    entryIDs = Entries.Select((entry) => entry.Entity.EntryID).ToList(),
                    entryPages = new System.Collections.Generic.List<int>()
                }
            };
            wsStar.AddResponseCallback(response =>
            {
                if (!response.HasError)
                {
                    // When the repository is not logged in, a successful response changes nothing
                    // locally and shows no toast.
                    if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn)
                    {
                        Mvx.IoCProvider.Resolve<IEntryManager>().AddStarredEntries(Entries.Select((entry) => entry.Entity.EntryID).ToArray());
                        Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(StarredListing.ListingId);
                        ShowToast(Strings.MSG_ITEM_ADDED_STAR, ToastType.Add);
                    }

                }
                IsDone = true;
            });
            wsStar.Send();
        }
    }
}
