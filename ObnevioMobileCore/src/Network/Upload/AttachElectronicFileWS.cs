/*
 * Two upload services send a file as a streamed request and read back an ImportContextResponse.
 * They share AttachElectronicFileRequest and build identical query strings; they differ only in
 * the server path they target. The caller fills RequestData before the request is built, so that
 * the token and extension reach the query.
 */
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Upload
{
    public class AttachElectronicFileRequest
    {
        //http://ashostname/WebAccessMobile/WebAccessMobileService/Document.ashx/AttachElectronicFile?o=token&e=txt
        public string Token { get; set; }

        public string Extension { get; set; }
    }


    [RelativePath(@"WebAccessMobile/WebAccessMobileService/Document.ashx/AttachElectronicFile")]
    public class AttachElectronicFileWS : StreamWebService<ImportContextResponse>
    {
        public AttachElectronicFileRequest RequestData { get; set; }

        public override Dictionary<string, object> GetQueryParameters()
        {
            // Base parameters come first, with a fresh dictionary when the base returns null.
            // Entries added below then override any base entry with the same key.
            var baseParameters = base.GetQueryParameters() ?? new Dictionary<string, object>();
            if (RequestData != null)
            {
                // With no RequestData, neither "o" nor "e" is added. A set RequestData adds both
                // keys even when the values are null.
                baseParameters["o"] = RequestData.Token;
                baseParameters["e"] = RequestData.Extension;
            }

            return baseParameters;
        }
    }

    [RelativePath(@"WebAccessMobile/WebAccessMobileService/ElectronicFile.ashx")]
    public class AttachElectronicFileNewWS : StreamWebService<ImportContextResponse>
    {
        public AttachElectronicFileRequest RequestData { get; set; }

        public override Dictionary<string, object> GetQueryParameters()
        {
            var baseParameters = base.GetQueryParameters() ?? new Dictionary<string, object>();
            if (RequestData != null)
            {
                baseParameters["o"] = RequestData.Token;
                baseParameters["e"] = RequestData.Extension;
            }

            return baseParameters;
        }
    }
}
