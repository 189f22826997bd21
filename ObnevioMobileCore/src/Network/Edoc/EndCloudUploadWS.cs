/*
 * Completes a multipart cloud upload at Upload/EndCloudUpload as an RWS API call, sending the file
 * token, upload ID and the ETags of the uploaded parts.
 */
namespace Obnevio.Mobile.Core.Network.Edoc
{
    public class EndCloudUploadItems
    {
        public string fileToken { get; set; }

        public string uploadId { get; set; }

        public string[] partEtags { get; set; }
    }

    [RelativePath("Upload/EndCloudUpload")]
    public class EndCloudUploadWS : JsonWebService<EndCloudUploadItems, string>
    {
        public override bool IsRwsApiCall { get { return true; } }
    }
}
