/*
 * Lists one folder's contents a page at a time from the server, the folder being ParentEntry.
 * RefreshListing clears the listing and asks for page 0; InternalDownloadPage sends the page
 * request and PageReceived handles its reply. On success it keeps the server's suggested names for
 * a new folder and document; on failure it retries once after a 9051 error and, after a 9013
 * error, either reports access denied at the root or looks up the folder's ancestors so unreadable
 * ones can be closed.
 */
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross.Plugin.Messenger;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry
{
    public class FolderListing : EntryListing
    {
        public BusinessLayer.Entry ParentEntry { get; set; }

        public string SuggestedNewFolderName { get; set; }

        public string SuggestedNewDocumentName { get; set; }

        /// <summary>
        /// Set while a 9051 retry is in flight and cleared by the next success or the second
        /// failure, so the retry happens at most once in a row.
        /// </summary>
        private bool entryMissingRetried;

        /// <summary>
        /// Pairs with GetFolderId: folder 15 gives "Folder15", which maps back to 15.
        /// </summary>
        public static string GetListingID(int folderId)
        {
            return "Folder" + folderId;
        }

        public static int GetFolderId(string listingId)
        {
            // Null, or a listing id without the prefix, gives 0; the prefix followed by non-digits
            // makes Int32.Parse throw.
            if (listingId != null && listingId.StartsWith("Folder"))
            {
                return System.Int32.Parse(listingId.Substring("Folder".Length));
            }
            else
            {
                return 0;
            }
        }

        public List<SortType> SortOptionList
        {
            get 
            {
				// A new list is built on each read.
				return new List<SortType>()
				{
					SortType.Name_Asc_Repo,
					SortType.LastModified_Asc_Repo,
					SortType.CreationDate_Asc_Repo,
					SortType.TemplateName_Asc_Repo,
				};
            }
        }

        protected override void InternalDownloadPage(int pageIndex)
        {
            base.InternalDownloadPage(pageIndex);
            
            // Without a parent folder no request is sent.
            if(ParentEntry == null)
            {
                return;
            }
            GetFolderListingPageWS ws = new GetFolderListingPageWS()
            {
                RequestData = new GetFolderListingPageRequest()
                {
                    folderId = this.ParentEntry.Entity.EntryID,
                    pageIndex = pageIndex,
                    showDocument = ShowDocument,
                    showFolder = ShowFolder,
                    lsort = ((int)CurrentSortType - 22),
                    pageSize = PageSize
                }
            };
            // The reply arrives later on PageReceived; this method returns right after sending.
            ws.AddResponseCallback(PageReceived);
            ws.Send();
        }

        private void PageReceived(IWebService<GetFolderListingPageResponse> response)
        {
            // The page index is read back from the request, so a reply that comes back out of
            // order still completes the right page.
            var requestData = ((GetFolderListingPageWS)response).RequestData;
            int pageIndex = requestData.pageIndex;
            if (response.HasError)
            {
                // Error 9051 is matched by text in the message; the listing is reset and the page
                // requested again once without an alert. A second 9051 in a row ends as a
                // download error, still without an alert.
                if (response.Error.Message.Contains(9051.ToString()))
                {
                    //do not handle entry not exist here
                    response.ShouldShowAlert = false;
                    if (!entryMissingRetried)
                    {
                        entryMissingRetried = true;
                        DownloadComplete(pageIndex);
                        RefreshListing();
                        DownloadPage(pageIndex);
                        return;
                    }
                    entryMissingRetried = false;
                }
                else if (response.Error.Message.Contains(9013.ToString()))
                {
                    // At the root there is nothing above to fall back to, so the listing is
                    // emptied and access denied is reported directly.
                    if(ParentEntry == MvvmCross.Mvx.IoCProvider.Resolve<IContextManager>().RootEntry)
                    {
                        TotalRows = 0;
                        OnRefreshed();
                        MvvmCross.Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(Strings.MSG_ACCESS_DENIED);
                    }
                    else
                    {
                        //Failed to load folder contents, but that folder is still able to be cached.
                        //Load it's parents instead.
                        List<BusinessLayer.Entry> previousEntries = ParentEntry.GetAncestors();
                        GetEntryInfoWS ws = new GetEntryInfoWS()
                        {
                            RequestData = new GetEntryInfoRequest()
                            {
                                entryIds = previousEntries.Select(e => e.Entity.EntryID).ToList()
                            },
                        };

                        ws.AddResponseCallback(result =>
                        {
                            MvvmCross.Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog<MessageDialogResult>(
                                new MessageDialogViewModel()
                                {
                                    Title = Strings.UI_ERROR,
                                    Message = Strings.MSG_ACCESS_DENIED,
                                    ShowCancel = false
                                },
                                (dialogResult) =>
                                {
                                    // After the dialog closes, the entries to close are the
                                    // unreadable ancestors other than the root, plus the current
                                    // folder.
                                    previousEntries = previousEntries.Where(e => e.CanReadEntry == false && e != MvvmCross.Mvx.IoCProvider.Resolve<IContextManager>().RootEntry).ToList();
                                    previousEntries.Add(ParentEntry);

                                    var closeMessage = new CloseEntryMessage(this) { EntriesToClose = previousEntries };
                                    MvvmCross.Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(closeMessage);
                                    // Initialized is set to false after the clear, so the listing
                                    // counts as not loaded once the close message is published.
                                    ClearListing();
                                    Initialized = false;
                                });
                        });
                        ws.Send();
                    }

                    // Alerts are turned off for 9013 on both branches, since each branch reports
                    // the error itself.
                    response.ShouldShowAlert = false;
                }

                // Every error path that does not retry ends here: the page is marked complete,
                // Initialized is set and OnDownloadError is raised.
                DownloadComplete(requestData.pageIndex);
                if(!response.HasError)
                {
                    OnRefreshed();
                }
                else
                {
                    Initialized = true;
                    OnDownloadError(pageIndex, response.Error);
                }

                return;
            }
            // A successful page resets the retry flag so a later 9051 gets its own retry.
            entryMissingRetried = false;
            this.SuggestedNewFolderName = response?.ResponseData.NewFolderNameSuggestion;
            this.SuggestedNewDocumentName = response?.ResponseData.NewDocumentnameSuggestion;
        }

        public override void DownloadComplete(int pageNum)
        {
            base.DownloadComplete(pageNum);
        }

        public override void RefreshListing()
        {
            // A dirty in-flight refresh is cancelled so a new one can start with the current
            // settings; a clean in-flight refresh is left running and this call does nothing.
            if (IsRefreshing && IsDirty)
            {
                CancelRefreshing();
            }

            if (IsRefreshing)
            {
                return;
            }

            // Clearing and resetting IsDirty come before the download, so page 0 starts from an
            // empty listing.
            ClearListing();
            IsDirty = false;
            IsRefreshing = true;
            DownloadPage(0);
        }
    }
}
