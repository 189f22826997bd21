/*
 * Sends a set of upload tokens to Upload/PingUploadedFiles as an RWS API call and reads a
 * CloudTargetResponse.
 */
namespace Obnevio.Mobile.Core.Network.Edoc
{
    public class RemoveUploadedFilesItems
    {
        public string[] tokens { get; set; }
    }

    [RelativePath("Upload/PingUploadedFiles")]
    public class PingUploadedFilesWS : JsonWebService<RemoveUploadedFilesItems, CloudTargetResponse>
    {
        public override bool IsRwsApiCall { get { return true; } }
    }
}
