namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// A file uploaded for a form field: its name, the reference the temporary file is fetched
    /// by, and its size in bytes.
    /// </summary>
    public class FormFieldAttachmentMetadata
    {
        public string FileName { get; set; }

        public string FileRefIdentifier { get; set; }

        public long SizeLimit { get; set; }
    }
}
