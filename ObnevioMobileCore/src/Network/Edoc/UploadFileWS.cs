using System;

using MvvmCross;

using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Rest;
using Obnevio.Mobile.Core.Network.Upload;

namespace Obnevio.Mobile.Core.Network.Edoc
{
    /// <summary>
    /// Web Service to upload files.
    /// </summary>
    public class UploadFileWS : StreamWebService
    {
        /// <summary>
        /// Call back function to handle uploading progress.
        /// </summary>
        public Action<UploadFileWS, FileUploadRequestEntry, HttpProgress> ProgressAction { get; set; }

        /// <summary>
        /// The link to upload source.
        /// </summary>
        public string UploadLink { get; set; }

        /// <summary>
        /// Constructor of <see cref="UploadFileWS"/>.
        /// </summary>
        /// <param name="url">The link to upload source.</param>
        public UploadFileWS(string url)
        {
            // Only the link is set here, so ProgressAction stays null until a caller assigns it.
            this.UploadLink = url;
        }

        /// <summary>
        /// Constructor of <see cref="UploadFileWS"/>.
        /// </summary>
        /// <param name="progressAction">Call back function to handle uploading progress.</param>
        /// <param name="uploadLink">The link to upload source.</param>
        public UploadFileWS(Action<UploadFileWS, FileUploadRequestEntry, HttpProgress> progressAction, string uploadLink)
        {
            this.ProgressAction = progressAction;
            this.UploadLink = uploadLink;
        }
        
        /// <inheritdoc/>
        public override Uri BuildServerUri()
        {
            // The upload goes to the absolute link given by the caller, not to a path built from a
            // relative attribute; the Uri constructor throws if the link is null or not an
            // absolute URI.
            return new Uri(this.UploadLink);
        }

        /// <inheritdoc/>
        public override bool ExpectTextResponse => true;

        /// <inheritdoc/>
        public override RestRequest BuildRequest()
        {
            RestRequest request = base.BuildRequest();
            // The verb is switched to PUT after the base request is built, so everything else the
            // base class sets on the request is kept.
            request.Verb = "PUT";
            return request;
        }
    }
}
