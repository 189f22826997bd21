/*
 * Downloads a form resource as text, either from a path relative to the server or from an absolute
 * URL.
 */
using System;
using Obnevio.Mobile.Core.Network.Rest;

namespace Obnevio.Mobile.Core.Network.Forms
{
    public class GetFormResourceWS : BaseWebService
    {
        public override bool IsFormsApiCall => true;
        public override bool ExpectTextResponse => true;
        public String ResourceRelativePath { get; set; }
        public String AbsolutePath { get; set; }
        public int? FormId { get; set; }

        /// <summary>
        /// Leading slashes are stripped so the path is always relative; a null path stays null.
        /// </summary>
        public override string ServiceRelativePath => this.ResourceRelativePath?.TrimStart('/');

        public override System.Uri BuildServerUri()
        {
            // A well-formed absolute AbsolutePath takes precedence over ResourceRelativePath;
            // anything else falls back to the base URI.
            if(!string.IsNullOrWhiteSpace(this.AbsolutePath)
                && Uri.IsWellFormedUriString(this.AbsolutePath, UriKind.Absolute))
            {
                return new Uri(this.AbsolutePath);
            }
            return base.BuildServerUri();
        }

        protected override RestRequest CreateRequestObject(Uri url)
        {
            var request = base.CreateRequestObject(url);
            // Accepts any media type and asks for the response body to be downloaded, since
            // resources need not be JSON.
            request.Accept = "*/*";
            request.RequestType = Rest.RequestType.DownloadResponseBody;
            return request;
        }
    }
}
