/*
 * Asks the user to confirm purging the given recycle-bin entries, sends a purge request, and on
 * success shows a toast and refreshes the source listing. Start shows a confirmation dialog, and
 * DoPurge runs only if the user accepts it. DoPurge picks one of three requests from the user
 * settings and the RWS manager. The RWS request returns a progress token that
 * WaitUntilRecycleBinProgressCompletes polls until a final state; the other two requests finish in
 * their own callbacks. Finishing means invoking CompleteAction and then setting IsDone, which a
 * cancelled dialog also does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Setting;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Entry.RecycleBin;
using Obnevio.Mobile.Core.Network.Listing;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;

namespace Obnevio.Mobile.Core.Operation.EntryManOperation
{
    class PurgeEntriesOperation : ConcurrentOperation
    {
        /// <summary>
        /// Entries to purge. When there is at most one, Start reads Entries[0], so the array must
        /// hold at least one entry.
        /// </summary>
        public Entry[] Entries { get; set; }

        /// <summary>
        /// Refreshed after each successful purge, so the purged rows leave the recycle bin view.
        /// </summary>
        public RecycleBinListing SourceListing { get; set; }

        public Action<PurgeEntriesOperation> CompleteAction { get; set; }

        public int Recycestate
        {
            get; private set;
        }

        /// <summary>
        /// Creates and queues the operation and returns it, so the caller can set CompleteAction on
        /// the instance.
        /// </summary>
        public static PurgeEntriesOperation PurgeEntries(Entry[] entries, RecycleBinListing sourceListing)
        {
            var operation = new PurgeEntriesOperation() { Entries = entries, SourceListing = sourceListing };
            operation.AddToDefaultQueue();
            return operation;
        }

        protected override void Start()
        {
            // Two or more entries get the plural dialog; a single entry gets the singular dialog
            // with its name formatted into the message.
            if (Entries.Count() > 1)
            {
                DialogViewPresenter.ShowDialog(new MessageDialogViewModel()
                {
                    Title = Strings.UI_PURGE_ITEMS_TITLE,
                    Message = Strings.MSG_PURGE_ITEMS
                },
                (result) =>
                {
                    // A null result is handled like a cancel: nothing is purged, but the operation
                    // still completes.
                    if (result != null && !result.IsCanceled)
                    {
                        DoPurge();
                    }
                    else
                    {
                        CompleteAction?.Invoke(this);
                        IsDone = true;
                    }
                });
            }
            else
            {
                DialogViewPresenter.ShowDialog(new MessageDialogViewModel()
                {
                    Title = Strings.UI_PURGE_ITEM_TITLE,
                    Message = string.Format(Strings.MSG_PURGE_ITEM, Entries[0].Entity.Name)
                },
                    (result) =>
                    {
                        if (result != null && !result.IsCanceled)
                        {
                            DoPurge();
                        }
                        else
                        {
                            CompleteAction?.Invoke(this);
                            IsDone = true;
                        }
                    });
            }
        }

        private void DoPurge()
        {
            // Both checks must pass for the RWS path. With the version flag set but ShouldUseRWS
            // false, the file-id request is used. With the flag unset, the entry-id-only request
            // is used whatever the RWS manager says.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1040AndUp && Mvx.IoCProvider.Resolve<IRwsManager>().ShouldUseRWS(RwsManager.WebServices.RecycleBin_Purge))
            {
                // Each row carries the file id and object type as well as the entry id.
                List<RecycledRow> rows = new List<RecycledRow>();
                foreach (var entry in Entries)
                {
                    rows.Add(new RecycledRow { EntryId = entry.Entity.EntryID, FileId = entry.Entity.FileId, ObjectType = entry.Entity.ObjectType });
                }

                PurgeEntriesRWS req = new PurgeEntriesRWS()
                {
                    RequestData = new PurgeEntriesWithFileIdsRequest()
                    {
                        rows = rows
                    }
                };
                // The callback receives the request itself as an IWebService<string> whose
                // ResponseData is the progress token; the cast back to PurgeEntriesRWS in the
                // polling method relies on this.
                req.AddResponseCallback(WaitUntilRecycleBinProgressCompletes);
                req.Send();
            }
            else if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1040AndUp)
            {
                List<RecycledRow> rows = new List<RecycledRow>();
                foreach (var entry in Entries)
                {
                    rows.Add(new RecycledRow { EntryId = entry.Entity.EntryID, FileId = entry.Entity.FileId, ObjectType = entry.Entity.ObjectType });
                }

                PurgeEntriesWithFileIdsWS req = new PurgeEntriesWithFileIdsWS()
                {
                    RequestData = new PurgeEntriesWithFileIdsRequest()
                    {
                        rows = rows

                    }
                };
                req.AddResponseCallback((IWebService<PurgeEntriesWithFileIdsResponse> res) =>
                   {
                        // On an error or an unsuccessful response there is no toast and no
                        // refresh, but the operation still completes below.
                        if (!res.HasError && res.ResponseData.Succeed)
                        {
                            // The callback object is the request, so the cast gives back the rows
                            // that were sent. For example, three rows select the plural toast.
                            bool showAsMultiple = ((PurgeEntriesWithFileIdsWS)res).RequestData.rows.Count() > 1;
                            ShowToast(showAsMultiple ? Strings.MSG_ITEMS_PURGED : Strings.MSG_ITEM_PURGED, ToastType.Default, ToastDuration.Long);
                            SourceListing.RefreshListing();
                        }

                        CompleteAction?.Invoke(this);
                        IsDone = true;
                    });
                req.Send();
            }
            else
            {
                // Only entry ids are sent here; file ids and object types are not part of this
                // request.
                PurgeEntriesWS req = new PurgeEntriesWS()
                {
                    RequestData = new PurgeEntriesRequest()
                    {
                        entryIDs = Entries.Select((entry) => entry.Entity.EntryID).ToList()
                    }
                };
                req.AddResponseCallback((IWebService<PurgeEntriesResponse> res) =>
                {
                    if (!res.HasError && res.ResponseData.Succeed)
                    {
                        bool showAsMultiple = ((PurgeEntriesWS)res).RequestData.entryIDs.Count() > 1;
                        ShowToast(showAsMultiple ? Strings.MSG_ITEMS_PURGED : Strings.MSG_ITEM_PURGED, ToastType.Default, ToastDuration.Long);
                        SourceListing.RefreshListing();
                    }
                    CompleteAction?.Invoke(this);
                    IsDone = true;
                });
                req.Send();
            }
        }

        /// <summary>
        /// Sends one progress query for the token and schedules itself again while the job is still
        /// running, so each round is a fresh request with the same token object.
        /// </summary>
        private void WaitUntilRecycleBinProgressCompletes(IWebService<string> token)
        {
            try
            {
                GetRecycleBinOperationProgress req = new GetRecycleBinOperationProgress
                {
                    RequestData = new GetRecycleBinProgressRequest
                    {
                        token = token.ResponseData
                    }
                };
                req.AddResponseCallback((response) =>
                {
                    // On a transport error the message is shown and IsDone is set, without
                    // invoking CompleteAction.
                    if (response.HasError)
                    {
                        ShowError(response.Error.Message, (ignored) => { });
                        IsDone = true;
                        return;
                    }
                    GetRecycleBinProgressResponse res = new GetRecycleBinProgressResponse();
                    res = response.ResponseData;
                    // The method returns right after scheduling the retry, so no toast or
                    // completion happens until a later round sees a final state.
                    if (res.State == 0 || res.State == 4)
                    {
                        // 0 = STARTED, 4 = INPROGRESS
                        System.Threading.Tasks.Task.Delay(400).ContinueWith(_ => WaitUntilRecycleBinProgressCompletes(token)); //pause for 400 milliseconds
                        return;
                    }
                    else if (res.State == 1 || res.State == 2)
                    {
                        // 1 = FINISHEDWITHERROR, 2 = FAILED
                        ShowError(res.errorMessage, (ignored) => { });
                        IsDone = true;
                        return;
                    }
                    // Any state other than 0, 1, 2 or 4 is taken as success. The token is cast
                    // back to the request to count the rows that were sent.
                    PurgeEntriesRWS rwsReq = (PurgeEntriesRWS)token;
                    bool showAsMultiple = rwsReq.RequestData.rows.Count() > 1;
                    ShowToast(showAsMultiple ? Strings.MSG_ITEMS_PURGED : Strings.MSG_ITEM_PURGED, ToastType.Default, ToastDuration.Long);
                    SourceListing.RefreshListing();
                    CompleteAction?.Invoke(this);
                    IsDone = true;

                });
                req.Send();
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
