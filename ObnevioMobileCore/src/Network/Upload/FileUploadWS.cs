/*
 * Uploads one or more files in a single multipart POST and deserialises a list of name and token
 * pairs. Each entry in Files becomes one part, read from disk when it has a path and from bytes
 * otherwise. When building the request, each part's progress event is hooked to the task manager's
 * status for that entry's token. As parts are written, they raise percentage progress under the
 * same status lock. The query string gains a document id and repository name only when the first
 * entry names a document.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.ViewModel;
using MvvmCross;
using MvvmCross.Plugin.File;
using System;
using System.Collections.Generic;
using System.IO;
using static Obnevio.Mobile.Core.Network.Rest.MultiPartFormRestRequest;
using Obnevio.Mobile.Core.Network.Rest;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.TaskManager;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.Network.Upload
{
    public class FileUploadRequestEntry
    {
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public byte[] ContentBytes { get; set; }
        public string ContentPath { get; set; }
        
        public string Token { get; set; }

        public int Degrees { get; set; }

        public int DocId { get; set; } = -1;
    }

    public class FileUploadResponseEntry
    {
        public string FileName { get; set; }
        public string Token { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Upload.ashx")]
    public class FileUploadWS : StreamWebService<List<FileUploadResponseEntry>>
    {
        /// <summary>
        /// Must hold at least one entry before GetQueryParameters runs, since that method reads
        /// Files[0].
        /// </summary>
        public List<FileUploadRequestEntry> Files { get; set; } = new List<FileUploadRequestEntry>();

        protected override Rest.RestRequest CreateRequestObject(Uri url)
        {

            MultiPartFormRestRequest request = new MultiPartFormRestRequest(url, "POST", "application/json");
            request.RequestType = RequestType.Upload;
            // Every part is sent under the field name "file", in the same order as Files.
            foreach (var entry in Files)
            {
                StreamForUpload stream;
                // A non-blank ContentPath wins over ContentBytes. When the path is blank, null
                // bytes are replaced with an empty array by the memory stream constructor.
                if(!string.IsNullOrWhiteSpace(entry.ContentPath))
                {
                    stream = new FileStreamForUpload("file", entry.FileName, entry.ContentType, entry.ContentPath)
                    {
                        Entry = entry
                    };
                    request.StreamsToSend.Add(stream);
                }
                else
                {
                    stream = new MemoryStreamForUpload("file", entry.FileName, entry.ContentType, entry.ContentBytes)
                    {
                        Entry = entry
                    };
                    request.StreamsToSend.Add(stream);
                }

                // The lookup and the subscription run under the task manager's status lock, the
                // same lock held while progress is raised. The handler is attached only when the
                // status's runtime type is exactly MobileEndStatus; a subclass or a missing status
                // leaves the part without a listener.
                lock (Mvx.IoCProvider.Resolve<ITaskManager>().GetStatusLock())
                {
                    var status = Mvx.IoCProvider.Resolve<ITaskManager>().GetStatus(entry.Token);
                    if(status != null && status.GetType().Equals(typeof(MobileEndStatus)))
                    {
                        stream.ProgressChanged += (status as MobileEndStatus).ProgressChanged;
                    }
                    
                }
                
            }
            return request;
        }
        public override Dictionary<string, object> GetQueryParameters()
        {
            var baseParameters = base.GetQueryParameters() ?? new Dictionary<string, object>();
            // Only the first entry's DocId is checked. The default of -1 leaves the query without
            // docId and repository; any other value adds both.
            if (Files[0].DocId != -1)
            {
                baseParameters["docId"] = Files[0].DocId;
                baseParameters["repository"] = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName;
            }
            return baseParameters;
        }
        /// <summary>
        /// Upload stream that extends the base file upload stream in order to raise upload progress changed events
        /// </summary>
        protected class FileStreamForUpload : MultiPartFormRestRequest.FileStreamForUpload
        {
            public FileUploadRequestEntry Entry { get; set; }

            public FileStreamForUpload(string fieldName, string fileName, string contentType, string path) : base(fieldName, fileName, contentType, path) { }


            public override void WriteTo(Stream stream)
            {
                // The file is opened through the MvvmCross file store. A false result from
                // TryReadBinaryFile ends in the exception below instead of a silent empty part.
                if (!Mvx.IoCProvider.Resolve<IMvxFileStore>().TryReadBinaryFile(Path, (Stream fileStream) =>
                {
                    var originalStream = fileStream;
                    long readSoFar = 0;
                    long fileLength = originalStream.Length;
                    byte[] buffer = new byte[4096];
                    int bytesRead = 0;

                    while ((bytesRead = originalStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        readSoFar += bytesRead;
                        stream.Write(buffer, 0, bytesRead);
                        lock (Mvx.IoCProvider.Resolve<ITaskManager>().GetStatusLock())
                        {
                            // The percentage uses float division of the bytes copied so far. For a
                            // 10000-byte file the chunks report 40, 81 and 100. An empty file
                            // never enters the loop and raises no progress.
                            OnProgressChanged(new StatusProgressArgs { Progress = (int)(100.0f*(readSoFar / (float)fileLength)) });
                        }
                    }
                    stream.Flush();
                    return true;
                }))
                {
                    throw new MvvmCross.Exceptions.MvxException("Failed to read file for upload at {0}", Path);
                }
            }
        }

        /// <summary>
        /// Upload stream that extends the base memory upload stream in order to raise upload progress changed events
        /// </summary>
        protected class MemoryStreamForUpload : MultiPartFormRestRequest.MemoryStreamForUpload
        {
            public FileUploadRequestEntry Entry { get; set; }
            public Action<FileUploadRequestEntry, HttpProgress> ProgressAction { get; set; }

            public MemoryStreamForUpload(string fieldName, string fileName, string contentType, MemoryStream memoryStream) : base(fieldName, fileName, contentType, memoryStream) { }
            public MemoryStreamForUpload(string fieldName, string fileName, string contentType, byte[] bytes) : base(fieldName, fileName, contentType, bytes ?? new byte[] { }) { }


            public override void WriteTo(Stream stream)
            {
                // Reading starts at the memory stream's current position and copies 4096 bytes at
                // a time. A zero-length stream skips the loop, so the division below never sees a
                // zero length.
                long length = MemoryStream.Length;
                byte[] buffer = new byte[4096];
                int provide = 0;
                int bytesRead = 0;
                while ((bytesRead = MemoryStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    provide += bytesRead;
                    stream.Write(buffer, 0, bytesRead);
                    lock (Mvx.IoCProvider.Resolve<ITaskManager>().GetStatusLock())
                    {
                        // Integer arithmetic truncates. With 10000 bytes, 4096 sent gives
                        // 409600/10000 = 40, then 81, then 100.
                        OnProgressChanged(new StatusProgressArgs { Progress = (int)(100L * provide / length) });
                    }
                    
                    // Byte counts go to the optional callback outside the status lock, once per
                    // chunk.
                    ProgressAction?.Invoke(Entry, new HttpProgress { TotalBytesToSend = (ulong)length, BytesSent = (ulong)provide });
                }
                stream.Flush();
            }
        }
    }
}
