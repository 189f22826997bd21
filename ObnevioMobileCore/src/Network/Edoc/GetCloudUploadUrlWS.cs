namespace Obnevio.Mobile.Core.Network.Edoc
{
    public class GetCloudUploadUrlItems
    {
        /// <summary>
        /// The token and upload ID from BeginCloudUpload.
        /// </summary>
        public string fileToken { get; set; }

        public string uploadId { get; set; }

        /// <summary>
        /// The 1-based number of the part the URL is for.
        /// </summary>
        public int partNumber { get; set; }
    }

    /// <summary>
    /// Returns the presigned URL that one part of a multipart upload is PUT to.
    /// </summary>
    [RelativePath("Upload/GetCloudUploadUrl")]
    public class GetCloudUploadUrlWS : JsonWebService<GetCloudUploadUrlItems, string>
    {
        public override bool IsRwsApiCall { get { return true; } }
    }
}
