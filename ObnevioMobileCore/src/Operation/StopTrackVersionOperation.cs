/*
 * Stops version tracking for an entry after a dialog that offers to apply the change to
 * sub-folders. When the RWS is preferred, the request returns a progress token, which is polled
 * every 400 ms until the server reports an end state. Otherwise one web service call reports the
 * result directly. Both paths show the error on failure. On success they refresh all listings plus
 * starred and recent, run the optional Action, and then set IsDone.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Setting;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Entry.CICO;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using System;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Operation
{
	[BuildOwnQueue(1)]
	public class StopTrackVersionOperation : ConcurrentOperation
	{
		public Model.BusinessLayer.Entry Entry;
		public Action Action;

		/// <summary>
		/// Queues the operation at once; action runs only after the stop succeeds.
		/// </summary>
		public static StopTrackVersionOperation StopNewVersion(Model.BusinessLayer.Entry entry, Action action = null)
		{
			StopTrackVersionOperation operation = new StopTrackVersionOperation
			{
				Entry = entry,
				Action = action
			};
			operation.AddToDefaultQueue();

			return operation;
		}

		protected override void Start()
		{
			// Every entry gets this same dialog, with no separate path for documents.
			var viewmodel = new StopTrackVersionDialogViewModel()
			{
				Title = Strings.UI_STOPNEWVERSION,
			};
			DialogViewPresenter.ShowDialog(viewmodel, delegate (StopTrackVersionDialogResult res)
			{
				if (res.IsCanceled)
				{
					IsDone = true;
					return;
				}

                if (Mvx.IoCProvider.Resolve<IRwsManager>().ShouldUseRWS(RwsManager.WebServices.SetAutoVersionChildren))
                {
                    // The request type is the one used for starting a version. isStop marks this
                    // request as a stop, and track-all is left at its default.
                    var webService = new StopTrackVersionRWS
                    {
                        RequestData = new PutUnderVersionRequest
                        {
                            entryID = Entry.Entity.EntryID,
                            comment = "",
                            applytosubFolder = res.ApplytosubFolder,
                            isStop = true,
                        }
                    };
                    webService.AddResponseCallback(this.WaitUntilAutoChildrenVersionProgressCompletes);
                    webService.Send();//get the progress guid
                    return;
                }

                var ws = new StopTrackVersionWS
				{
					RequestData = new PutUnderVersionRequest
					{
						entryID = Entry.Entity.EntryID,
						comment = "",
                        applytosubFolder= res.ApplytosubFolder,
                        isStop=true,
					}
				};
				ws.AddResponseCallback(delegate (IWebService<bool> response)
				{
					if (response.HasError)
					{
						ShowError(response.Error.Message, ignore => { });
						IsDone = true;
						return;
					}
					Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshAllListings();
					Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(StarredListing.ListingId);
					Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(RecentListing.ListingId);
					if (Action != null)
						Action();
					IsDone = true;
					return;
				});
				ws.Send();
			});
		}


        /// <summary>
        /// Uses the same polling as starting a version does. Each round parses the token's response
        /// again and sends a new progress request, and polling stops on Fail, Cancelled or any
        /// other final state.
        /// </summary>
        private void WaitUntilAutoChildrenVersionProgressCompletes(IWebService<string> token)
        {
            try
            {
                if (token.HasError)
                {
                    ShowError(token.Error.Message, ignore => { });
                    IsDone = true;
                    return;
                }
                // A response that is not a Guid throws here and is reported from the catch block.
                Guid guid = new Guid(token.ResponseData);
                var ws = new GetVersioningProgressWS
                {
                    RequestData = new GetVersioningProgressRequest
                    {
                        token = guid
                    }
                };
                ws.AddResponseCallback(delegate (IWebService<GetVersioningProgressResponse> response)
                {
                    if (response.HasError)
                    {
                        ShowError(response.Error.Message, ignore => { });
                        IsDone = true;
                        return;
                    }
                    GetVersioningProgressResponse res = new GetVersioningProgressResponse();
                    res = response.ResponseData;
                    // Still running: the same token is retried after 400 ms, and nothing else ends
                    // the operation meanwhile.
                    if (res.State == GetVersioningProgressResponse.VersioningState.NotStarted || res.State == GetVersioningProgressResponse.VersioningState.Processing)
                    {
                        //wait
                        Task.Delay(400).ContinueWith(t => this.WaitUntilAutoChildrenVersionProgressCompletes(token));
                    }
                    else if (res.State == GetVersioningProgressResponse.VersioningState.Fail || res.State == GetVersioningProgressResponse.VersioningState.Cancelled)
                    {
                        //error 
                        ShowError(res.ErrorMessage, ignore => { });
                        IsDone = true;
                        return;
                    }
                    else
                    {
                        // Any state other than the four checked above counts as success.
                        Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshAllListings();
                        Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(StarredListing.ListingId);
                        Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(RecentListing.ListingId);
                        if (Action != null)
                            Action();
                        IsDone = true;
                        return;
                    }
                });
                ws.Send();
            }
            catch (Exception ex)
            {
                // Exceptions from parsing the token or starting the request end the operation,
                // with the exception's message shown.
                ShowError(ex.Message, ignore => { });
                IsDone = true;
            }
        }
    }
}
