namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// The reply of the process automation field upload (PAFileUploadWS):
    /// {"data": {"props": {"Data": {…the uploaded file…}}}}.
    /// </summary>
    public class FormFieldUploadResults
    {
        public UploadResultData data { get; set; }

        public class UploadResultData
        {
            public UploadResultProps props { get; set; }
        }

        public class UploadResultProps
        {
            public FormFieldAttachmentMetadata Data { get; set; }
        }
    }
}
