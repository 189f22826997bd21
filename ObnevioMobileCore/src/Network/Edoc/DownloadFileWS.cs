/*
 * Fetches a file from an absolute URL given at construction instead of from a relative service
 * path. The request is marked as a download and a text reply is expected.
 */
using Obnevio.Mobile.Core.Network.Rest;
using System;

namespace Obnevio.Mobile.Core.Network.Edoc
{
    public class DownloadFileWS : StringWebService
    {
        public DownloadFileWS(String url)
        {
            DownloadLink = url;
        }
        public string DownloadLink { get; set; }
        /// <summary>
        /// Builds the URI directly from DownloadLink, so the link must be absolute. new Uri throws
        /// on a null or relative string.
        /// </summary>
        public override Uri BuildServerUri()
        {
            return new Uri(DownloadLink);
        }

        public override bool ExpectTextResponse { get { return true; } }

        public override RestRequest BuildRequest()
        {
            var req = base.BuildRequest();
            req.RequestType = RequestType.Download;
            return req;
        }

        protected override RestRequest CreateRequestObject(Uri url)
        {
            // Sends a GET carrying the body string. ContentType is set to text/plain in the
            // initializer, which runs after the constructor.
            return new StringRestRequest(url, this.BodyString, "GET", "application/json")
            {
                ContentType = "text/plain"
            };
        }
        public ExportEntryWS exportEntryWS { get; set; }
    }
}
