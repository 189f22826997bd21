/*
 * Downloads an export file for printing. The query parameters come from RequestData, so
 * RequestData must be set before the query is built, and the built request is switched to the
 * download type.
 */
namespace Obnevio.Mobile.Core.Network.Print
{
    using Obnevio.Mobile.Core.Network.Rest;
    using System.Collections.Generic;

    [RelativePath("WebAccessMobile/GetExportFilePrint.aspx")]
    public class GetExportFilePrintWS : BaseWebService
    {
        public GetExportFilePrintRequest RequestData { get; set; }

        public override bool ExpectTextResponse
        {
            get
            {
                return true;
            }
        }

        public override Dictionary<string, object> GetQueryParameters()
        {
            // Falls back to a new dictionary when the base returns null. The indexer is used so
            // that repeated keys overwrite instead of throwing.
            var queryParameters = base.GetQueryParameters() ?? new Dictionary<string, object>();
            queryParameters["docId"] = RequestData.DocumentId;
            queryParameters["compressionQuality"] = RequestData.CompressionQuality;
            queryParameters["token"] = RequestData.Token;

            // A non-blank page id replaces type. A whitespace-only PageId counts as blank, so type
            // is sent instead.
            if (string.IsNullOrWhiteSpace(RequestData.PageId))
            {
                queryParameters["type"] = RequestData.Type;
            }
            else
            {
                queryParameters["pageId"] = RequestData.PageId;
            }

            // Version goes out only when positive; 0 or a negative value leaves it out of the
            // query.
            if (RequestData.Version > 0)
            {
                queryParameters["version"] = RequestData.Version;
            }

            return queryParameters;
        }

        public override RestRequest BuildRequest()
        {
            var request = base.BuildRequest();
            request.RequestType = RequestType.Download;
            return request;
        }
    }
}
