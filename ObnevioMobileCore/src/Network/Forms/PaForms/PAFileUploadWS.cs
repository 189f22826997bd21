/*
 * Points the file upload service at the forms field attachment path and sends no query parameters,
 * returning null instead of a dictionary.
 */
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Forms.PaForms
{
    [BaseWebService.RelativePath("BPM/API/a/Uploads/MultipartFile/FormsFieldAttachment")]
    public class PAFileUploadWS : FileUploadWS
    {
        public override string ServiceRelativePath => "BPM/API/a/Uploads/MultipartFile/FormsFieldAttachment";

        public override Dictionary<string, object> GetQueryParameters()
        {
            return null;
        }
    }
}
