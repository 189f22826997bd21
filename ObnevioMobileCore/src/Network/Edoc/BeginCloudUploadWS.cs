/*
 * Begins a multipart cloud upload at Upload/BeginCloudUpload as an RWS API call, reading back a
 * file token, upload ID and URL.
 */
namespace Obnevio.Mobile.Core.Network.Edoc
{
    public class MultipartUploadInfo
    {
        public string fileToken;
        public string uploadId;
        public string url;
    }

    [RelativePath("Upload/BeginCloudUpload")]
    public class BeginCloudUploadWS : JsonWebService<BeginCloudUploadItems, MultipartUploadInfo>
    {
        public override bool IsRwsApiCall { get { return true; } }
    }
}
