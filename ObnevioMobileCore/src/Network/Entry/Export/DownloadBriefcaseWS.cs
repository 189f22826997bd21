/*
 * Requests a briefcase file by file token and repository from ExportBriefcase.ashx. The base takes
 * no response type, and BuildRequest marks the request as a download.
 */
using System;
using Obnevio.Mobile.Core.Network.Rest;


namespace Obnevio.Mobile.Core.Network.Entry.Export
{
    public class DownloadBriefcaseRequest
    {
        public String filetoken { get; set; }

        public String repository { get; set; }
    }
    
    [RelativePath("WebAccessMobile/WebAccessMobileService/ExportBriefcase.ashx")]
    public class DownloadBriefcaseWS : JsonWebService<DownloadBriefcaseRequest>
    {
        public override RestRequest BuildRequest()
        {
            var req = base.BuildRequest();
            req.RequestType = RequestType.Download;
            return req;
        }

    }
}
