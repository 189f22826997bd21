/*
 * Sends a form field's attachments as one multipart POST and reports upload progress for each
 * attachment. CreateRequestObject turns every entry of RequestData.Files into a part named "file",
 * streamed from disk when the entry has a ContentPath and from ContentBytes otherwise. Both part
 * types override WriteTo to copy through CopyWithProgress, which calls the service's
 * ProgressAction with the entry and the bytes sent so far. RequestData must be set before the
 * query or the request is built, since both read it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Obnevio.Mobile.Core.Network.Rest;
using Obnevio.Mobile.Core.Network.Upload;

namespace Obnevio.Mobile.Core.Network.Forms
{
    /// <summary>
    /// Uploads the attachments of a form field to the forms server in one multipart POST. The
    /// reply (the field's attachment markup, or JSON for modern forms) is kept in ResponseData
    /// and ResponseBody.
    /// </summary>
    [BaseWebService.RelativePath("handlers/fileupload.ashx")]
    public class FileUploadWS : BaseWebService
    {
        public FileUploadRequest RequestData { get; set; }

        /// <summary>
        /// Called as each file is written, with the bytes sent so far.
        /// </summary>
        public Action<FileUploadWS, FileUploadRequestEntry, HttpProgress> ProgressAction { get; set; }

        public override bool IsFormsApiCall => true;

        public override bool ExpectTextResponse => true;

        /// <summary>
        /// A modern form names the form and the field; a classic form the field, the organization
        /// and the draft.
        /// </summary>
        public override Dictionary<string, object> GetQueryParameters()
        {
            var parameters = new Dictionary<string, object>();
            // The field name is added for both kinds of form; formId is stored directly rather
            // than through AddStringParameter, so the key is set even when its value is null.
            AddStringParameter(parameters, "field", RequestData.Field);
            if (RequestData.IsModernForm)
            {
                parameters["formId"] = RequestData.FormId;
            }
            else
            {
                AddStringParameter(parameters, "org", RequestData.Org);
                AddStringParameter(parameters, "uqid", RequestData.Uqid);
            }
            return parameters;
        }

        protected override RestRequest CreateRequestObject(Uri url)
        {
            // Parts are added in the order of RequestData.Files, all under the same form name
            // "file".
            var request = new MultiPartFormRestRequest(url, "POST", "application/json")
            {
                RequestType = RequestType.Upload,
            };
            foreach (var entry in RequestData.Files)
            {
                // A blank or white-space path counts as no path, so the entry's bytes are sent
                // instead, and null bytes become an empty array so the part is still written. The
                // lambdas add this service to each part's callback and read ProgressAction only
                // when progress happens, so it may be set after the request is built.
                if (!string.IsNullOrWhiteSpace(entry.ContentPath))
                {
                    request.StreamsToSend.Add(new FileStreamForUpload("file", entry.FileName, entry.ContentType, entry.ContentPath)
                    {
                        Entry = entry,
                        ProgressAction = (uploadEntry, progress) => ProgressAction?.Invoke(this, uploadEntry, progress),
                    });
                }
                else
                {
                    request.StreamsToSend.Add(new MemoryStreamForUpload("file", entry.FileName, entry.ContentType, entry.ContentBytes ?? new byte[0])
                    {
                        Entry = entry,
                        ProgressAction = (uploadEntry, progress) => ProgressAction?.Invoke(this, uploadEntry, progress),
                    });
                }
            }
            return request;
        }

        /// <summary>
        /// Copies the part in blocks and reports the bytes sent after each block.
        /// </summary>
        static void CopyWithProgress(Stream from, Stream to, FileUploadRequestEntry entry, Action<FileUploadRequestEntry, HttpProgress> progressAction)
        {
            // The total is known only for seekable streams; otherwise TotalBytesToSend is null.
            // For a 10,000-byte seekable part, reports come after each 4096-byte block: 4096,
            // 8192, then 10000, each with a total of 10000.
            long total = from.CanSeek ? from.Length : 0;
            var buffer = new byte[4096];
            long sent = 0;
            int read;
            while ((read = from.Read(buffer, 0, buffer.Length)) > 0)
            {
                to.Write(buffer, 0, read);
                sent += read;
                progressAction?.Invoke(entry, new HttpProgress
                {
                    TotalBytesToSend = total > 0 ? (ulong?)total : null,
                    BytesSent = (ulong)sent,
                });
            }
            to.Flush();
        }

        protected class FileStreamForUpload : MultiPartFormRestRequest.FileStreamForUpload
        {
            public FileUploadRequestEntry Entry { get; set; }
            public Action<FileUploadRequestEntry, HttpProgress> ProgressAction { get; set; }

            public FileStreamForUpload(string fieldName, string fileName, string contentType, string path) : base(fieldName, fileName, contentType, path) { }

            public override void WriteTo(Stream stream)
            {
                // The base output is written to memory first so its length is known for the
                // progress total, which means the whole part is held in memory while it is sent.
                var buffer = new MemoryStream();
                base.WriteTo(buffer);
                buffer.Seek(0, SeekOrigin.Begin);
                CopyWithProgress(buffer, stream, Entry, ProgressAction);
            }
        }

        protected class MemoryStreamForUpload : MultiPartFormRestRequest.MemoryStreamForUpload
        {
            public FileUploadRequestEntry Entry { get; set; }
            public Action<FileUploadRequestEntry, HttpProgress> ProgressAction { get; set; }

            public MemoryStreamForUpload(string fieldName, string fileName, string contentType, byte[] bytes) : base(fieldName, fileName, contentType, bytes) { }

            public override void WriteTo(Stream stream)
            {
                // Unlike the file part, no extra copy is made: CopyWithProgress reads the base
                // part's MemoryStream directly.
                CopyWithProgress(MemoryStream, stream, Entry, ProgressAction);
            }
        }
    }
}
