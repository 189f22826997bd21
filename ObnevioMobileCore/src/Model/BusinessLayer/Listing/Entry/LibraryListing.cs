/*
 * Pages through the entries of one library by sending one request per page index. Each request
 * carries the library id and the document and folder filters from this listing. The reply's folder
 * name and root flag are copied into properties, and a failed reply only marks its page complete.
 */
using Obnevio.Mobile.Core.Network;


namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry
{
    public class LibraryListing : EntryListing
    {
        public Library Library { get; set; }

        /// <summary>
        /// The library name.
        /// </summary>
        public string LibraryName { get; set; }

        /// <summary>
        /// Whether the listing is the library root.
        /// </summary>
        public bool IsLibraryRoot { get; set; }

        public static string GetListingID(int libraryId)
        {
            // For example, id 5 gives "Library5".
            return "Library" + libraryId;
        }

        protected override void InternalDownloadPage(int pageIndex)
        {
            base.InternalDownloadPage(pageIndex);
            // Library must be set before a page is requested, because its entity id goes into the
            // request.
            var webservice = new GetLibraryListingPageWS()
            {
                RequestData = new GetLibraryListingPageRequest()
                {
                    libraryID = this.Library.Entity.Id,
                    pageIndex = pageIndex,
                    showDocument = this.ShowDocument,
                    showFolder = this.ShowFolder
                }
            };
            webservice.AddResponseCallback(this.PageReceived);
            webservice.Send();
        }

        private void PageReceived(IWebService<GetLibraryListingPageResponse> response)
        {
            if (response.HasError)
            {
                // The response object is the web service that sent the request, so casting it back
                // recovers the page index that was asked for.
                DownloadComplete(((GetLibraryListingPageWS)response).RequestData.pageIndex);
            }
            else
            {
                LibraryName = response.ResponseData.FolderName;
                IsLibraryRoot = response.ResponseData.IsLibraryRoot;
            }
        }
    }
}
