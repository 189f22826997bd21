/*
 * Downloads a FORMS attachment from the attachment handler. The attachment is chosen by two query
 * parameters, req from RequestAction and aid from AttachmentId.
 */
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Forms
{
    /// <summary>
    /// FileDownload web service used to download FORMS form attachments.
    /// </summary>
    [BaseWebService.RelativePath("handlers/downloadattachment.ashx")]
    public class DownloadAttachmentWS : BaseWebService
    {
        public int AttachmentId { get; set; }
        public string RequestAction { get; set; }

        public override bool IsFormsApiCall => true;

        public override Dictionary<string, object> GetQueryParameters()
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            AddStringParameter(parameters, "req", RequestAction);
            // aid is set directly rather than through AddStringParameter, so it is always sent,
            // even when it is 0.
            parameters["aid"] = AttachmentId;

            return parameters;
        }
    }
}
