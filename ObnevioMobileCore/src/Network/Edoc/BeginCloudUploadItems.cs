namespace Obnevio.Mobile.Core.Network.Edoc
{
    /// <summary>
    /// Describes the file a multipart cloud upload is begun for. lastModifiedTime is in
    /// milliseconds.
    /// </summary>
    public class BeginCloudUploadItems
    {
        public string filename { get; set; }

        public string mimeType { get; set; }

        public long lastModifiedTime { get; set; }

        public long fileSize { get; set; }
    }
}
