/*
 * Fetches a document's information and pushes it into the entry manager. The ancestor rows go in
 * first, then a row built from ID, Name, WOPIToken and decoded Flags bits, and then the optional
 * full Entry dictionary when present.
 */
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;

namespace Obnevio.Mobile.Core.Network
{
    #region Request
    public class GetDocumentInfoRequest
    {
        public int docID { get; set; }

        public int version { get; set; }
    }
    #endregion

    #region Response
    public class GetDocumentInfoResponse
    {
        public GetListingPageResponse Ancestors { get; set; }

        public int Flags { get; set; }

        public int ID { get; set; }

        public string MimeType { get; set; }

        public string Name { get; set; }

        public int NumPages { get; set; }

        public string WOPIToken { get; set; }

        // OPTIONAL
        public Dictionary<string, object> Entry { get; set; }
    }
    #endregion

    [RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/GetDocumentInfo")]
    [RwsHandlerId(2162754)]
    public class GetDocumentInfoWS : JsonWebService<GetDocumentInfoRequest, GetDocumentInfoResponse>
    {
        protected override void ParseResponseJsonData(string jsonString)
        {
            base.ParseResponseJsonData(jsonString);

            // Ancestors must be present. If it is null, the exception is caught by the base
            // response handling and reported as an unexpected error.
            Mvx.IoCProvider.Resolve<IEntryManager>().UpdateAncestorsUsingDictionary(ResponseData.Ancestors.Rows, null);

            // Each flag is one bit. Example: a Flags value of 80 (64 + 16) gives HasEdoc and
            // IsRecordFolder true, and IsRecordSeries and IsFolder false. A null WOPIToken is
            // stored as "".
            Mvx.IoCProvider.Resolve<IEntryManager>().UpdateEntryUsingDictionary(new Dictionary<string, object>()
            {
                {"ID", ResponseData.ID },
                {"Name", ResponseData.Name },
                {"HasEdoc", (ResponseData.Flags & 16) != 0 },
                {"IsRecordFolder", (ResponseData.Flags & 64) != 0 },
                {"IsRecordSeries", (ResponseData.Flags & 128) != 0 },
                {"IsFolder", (ResponseData.Flags & 256) != 0 },
                {"WOPIToken", ResponseData.WOPIToken ?? "" },
            }, null);

            // The full entry is applied last, after the row built from the flags.
            if (ResponseData.Entry != null)
            {
                Mvx.IoCProvider.Resolve<IEntryManager>().UpdateEntryUsingDictionary(ResponseData.Entry, null);
            }
        }
    }
}
