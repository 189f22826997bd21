/*
 * Builds a JSON upload request for the entries in Files. Each entry's bytes come from ContentBytes
 * or, failing that, from a read of ContentPath through the file store. The bytes are wrapped in a
 * single-part package. The packages and a comma-joined DocId string form UploadFileItems, which is
 * assigned to RequestData before the base class builds the request. The response type is a list of
 * UploadedFileInfo2.
 */
using Obnevio.Mobile.Core.Network.Rest;
using MvvmCross;
using MvvmCross.Exceptions;
using MvvmCross.Plugin.File;
using System;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Upload
{
    public class UploadFileItems
    {
        public UploadFilePackage[] UploadedFiles { get; set; }
        public string lastModified { get; set; }
        public string timezone { get; set; }
        public string uploadId { get; set; }
    }

    public class UploadFilePackage
    {
        public byte[] BinaryData { get; set; }
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public bool UploadInChunks { get; set; }
        /// <summary>
        /// Set to 1 for every package built here, matching UploadInChunks being false.
        /// </summary>
        public int TotalPartCount { get; set; }
        public int CurrentPartNumber { get; set; }
    }
    [Serializable]
    public class UploadedFileInfo2
    {
        public string name;
        public string token;
        public long size;
        public string url;
        public string mime;
        public string iconUrl;
        public string multiPageGroupID;
        public int multiPageGroupRank;
    }
    [BaseWebService.RelativePath("Upload/UploadFile")]
    public class RWSUploadWS : JsonWebService<UploadFileItems, List<UploadedFileInfo2>>
    {
        public override bool IsRwsApiCall => true;
        /// <summary>
        /// Starts as an empty list, so building with no entries sends an empty UploadedFiles array
        /// and an empty uploadId.
        /// </summary>
        public List<FileUploadRequestEntry> Files { get; set; } = new List<FileUploadRequestEntry>();
        /// <summary>
        /// Every file is sent inline in one JSON request as a single part. A failed file read
        /// throws, so the upload fails instead of sending no content. RequestData is replaced on
        /// each build.
        /// </summary>
        protected override RestRequest CreateRequestObject(Uri url)
        {
            // The array is sized from Files.Count up front and filled by index in enumeration
            // order, so the package order matches Files.
            UploadFilePackage[] uploadedFiles = new UploadFilePackage[Files.Count];
            int index = 0;
            string uploadId = "";
            foreach (FileUploadRequestEntry entry in Files)
            {
                byte[] contentBytes;
                // A non-null ContentBytes wins even when ContentPath is also set, and an empty
                // array is sent as is without reading the file.
                if(entry.ContentBytes != null)
                {
                    contentBytes = entry.ContentBytes;
                }
                else if (!Mvx.IoCProvider.Resolve<IMvxFileStore>().TryReadBinaryFile(entry.ContentPath, out contentBytes))
                {
                    throw new MvxException("Failed to read file for upload at {0}", entry.ContentPath);
                }
                // FileName and ContentType are copied unchanged from the entry, so null values
                // pass through.
                uploadedFiles[index] = new UploadFilePackage()
                {
                    BinaryData = contentBytes,
                    FileName = entry.FileName,
                    UploadInChunks = false,
                    TotalPartCount = 1,
                    CurrentPartNumber = 0,
                    ContentType = entry.ContentType
                };
                // uploadId lists the DocIds separated by commas in file order. For example, ids 5
                // and 9 give "5,9"; no files gives an empty string.
                if (index == 0)
                {
                    uploadId = entry.DocId.ToString();
                }
                else
                {
                    uploadId = uploadId + "," + entry.DocId.ToString();
                }
                index++;
            }
            // lastModified and timezone are not set here, so they stay null.
            RequestData = new UploadFileItems() { UploadedFiles = uploadedFiles, uploadId = uploadId };
            return base.CreateRequestObject(url);
        }

    }
}
