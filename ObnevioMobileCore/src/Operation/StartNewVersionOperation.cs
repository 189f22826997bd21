/*
 * Puts an entry under version tracking after asking the user for options. A non-document entry
 * gets a dialog with sub-folder and track-all choices, followed either by the RWS call or by a
 * single web service call. The RWS call answers with a progress token, which is polled until the
 * server reports an end state. A document gets a comment dialog and one web service call. Every
 * path ends by setting IsDone, after showing the error on failure or, on success, refreshing
 * listings and running the optional Action.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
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
	public class StartNewVersionOperation : ConcurrentOperation
	{
		/// <summary>
		/// Set by StartNewVersion; Start reads its Entity for the entry ID, the document flag and
		/// the parent folder ID.
		/// </summary>
		public Entry Entry;
		public Action Action;

		/// <summary>
		/// The operation is queued immediately. When action is given, it runs only after a
		/// successful versioning, just before the operation is marked done.
		/// </summary>
		public static StartNewVersionOperation StartNewVersion(Entry entry, Action action = null)
		{
			StartNewVersionOperation operation = new StartNewVersionOperation
			{
				Entry = entry,
				Action = action,
			};
			operation.AddToDefaultQueue();

			return operation;
		}

		protected override void Start()
		{
            // Non-document entries take the options dialog; documents take the comment dialog in
            // the else branch.
            if (!Entry.Entity.IsDocument)
            {
                var viewmodel = new StartTrackVersionDialogViewModel()
                {
                    Title = Strings.UI_STARTNEWVERSION,
                };
                DialogViewPresenter.ShowDialog(viewmodel, delegate (StartTrackVersionDialogResult res)
                 {
                     if (res.IsCanceled)
                     {
                         IsDone = true;
                         return;
                     }

                     // When the RWS is preferred for this call, the server answers with a token
                     // instead of a result, and the work finishes in
                     // WaitUntilAutoChildrenVersionProgressCompletes.
                     if (Mvx.IoCProvider.Resolve<IRwsManager>().ShouldUseRWS(RwsManager.WebServices.SetAutoVersionChildren))
                     {
                        var webservice = new StartNewVersionRWS
                        {
                            RequestData = new PutUnderVersionRequest
                            {
                                entryID = Entry.Entity.EntryID,
                                comment = "",
                                applytosubFolder = res.ApplytosubFolder,
                                trackallDoc = res.TrackallDoc,
                            }
                        };
                        webservice.AddResponseCallback(this.WaitUntilAutoChildrenVersionProgressCompletes);
                        webservice.Send();//get the progress guid
                        return;
                     }

                     // This service reports completion in its single bool response, and no comment
                     // is sent for non-document entries.
                     var ws = new StartNewVersionWS
                     {
                         RequestData = new PutUnderVersionRequest
                         {
                             entryID = Entry.Entity.EntryID,
                             comment = "",
                             applytosubFolder = res.ApplytosubFolder,
                             trackallDoc = res.TrackallDoc,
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
                         // Every listing is refreshed, and the starred and recent listings are
                         // refreshed as well if they exist.
                         Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshAllListings();
                         Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(StarredListing.ListingId);
                         Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(RecentListing.ListingId);
                        if(Action != null)
                             Action();
                        IsDone = true;
                     });
                     ws.Send();
                 });
            }
            else
            {
                var viewmodel = new TextboxDialogViewModel()
                {
                    Title = Strings.UI_STARTNEWVERSION,
                    Message = Strings.UI_COMMENT,
                    Hint = "",
                    Text = "",
                };
                DialogViewPresenter.ShowDialog(viewmodel, delegate (TextboxDialogResult res)
                {
                    if (res.IsCanceled)
                    {
                        IsDone = true;
                        return;
                    }

                    // Sub-folder and track-all options are sent as false for a single document,
                    // and the comment comes from the dialog's text.
                    var ws = new StartNewDocVersionWS
                    {
                        RequestData = new PutUnderVersionRequest
                        {
                            entryID = Entry.Entity.EntryID,
                            comment = res.Text,
                            applytosubFolder=false,
                            trackallDoc=false,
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
                        // Only the parent folder's listing, looked up from the entry's ParentID,
                        // is refreshed here rather than all listings.
                        Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(FolderListing.GetListingID(Entry.Entity.ParentID));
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
		}


        /// <summary>
        /// Polls the versioning job named by the token until it leaves NotStarted or Processing.
        /// Each round parses the token's response again and sends a fresh progress request. For
        /// example, two Processing replies followed by a finished one mean three requests, with two
        /// 400 ms delays between them.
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
                // Throws FormatException if the response is not a Guid; the catch block shows
                // the error and ends the operation.
                Guid guid = new Guid(token.ResponseData);
                var ws = new GetVersioningProgressWS
                {
                    RequestData = new GetVersioningProgressRequest
                    {
                        token=guid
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
                    // NotStarted and Processing both mean the job is still running, so the same
                    // token is checked again after 400 ms on a task continuation. IsDone stays
                    // false meanwhile.
                    if(res.State==GetVersioningProgressResponse.VersioningState.NotStarted || res.State == GetVersioningProgressResponse.VersioningState.Processing)
                    {
                        //wait
                        Task.Delay(400).ContinueWith(t => this.WaitUntilAutoChildrenVersionProgressCompletes(token));
                    }
                    else if(res.State==GetVersioningProgressResponse.VersioningState.Fail || res.State == GetVersioningProgressResponse.VersioningState.Cancelled)
                    {
                        //error 
                        ShowError(res.ErrorMessage, ignore => { });
                         // Both Fail and Cancelled end the operation, using the server's error
                         // message.
                         IsDone = true;
                         return;
                     }
                     else
                     {
                         // Any state other than the four checked above counts as success and is
                         // handled the same way as the direct web service path.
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
                // Shows the exception's own message as the error text, then ends the operation.
                ShowError(ex.Message, ignore => { });
                IsDone = true;
            }
        }
    }
}
