/*
 * Uploads JPEG image data for a document as a stream request, with the document id, page number
 * and processing options sent as query parameters. GetQueryParameters copies RequestData into the
 * query, and CreateRequestObject then picks one of two shapes. With no Files list, it sends the
 * single file at ImagePath as a plain upload. Otherwise it builds a multipart POST with one part
 * per entry, read from disk or from memory. Each part rotates its image when the entry's Degrees
 * is nonzero, then writes in 4096-byte chunks and reports progress to the service's
 * ProgressAction. The JSON reply lands in ResponseData, and two static helpers pack text and
 * rectangles into byte arrays.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Network.Rest;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Exceptions;
using MvvmCross.Plugin.File;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Obnevio.Mobile.Core.Network.Upload
{
    [BaseWebService.RelativePath("WebAccessMobile/ImportAppendImage.aspx")]
    public class ImportAppendImageWS : StreamWebService
    {
        // For generic request and response data. 
        public ImportAppendImageRequest RequestData { get; set; }
        public ImportAppendImageResponse ResponseData { get; set; }
        /// <summary>
        /// Receives this service, the entry being sent and its progress after every chunk of every
        /// multipart part; when left null, no progress is reported.
        /// </summary>
        public Action<ImportAppendImageWS, FileUploadRequestEntry, HttpProgress> ProgressAction { get; set; }

        /// <summary>
        /// Defaults ContentType to JPEG; the multipart path below does not read it and uses
        /// per-entry content types instead.
        /// </summary>
        public ImportAppendImageWS()
            : base()
        {
            ContentType = "image/jpeg";
        }

        public override Dictionary<string, object> GetQueryParameters()
        {
            // The base may return null, so an empty map is started instead. The keys below are set
            // by indexer and replace any base entries with the same names. RequestData must be set
            // beforehand, as it is read without a null check.
            Dictionary<string, object> queryParameters = base.GetQueryParameters() ?? new Dictionary<string, object>();
            queryParameters["docId"] = RequestData.DocumentId;
            queryParameters["imOrientation"] = RequestData.Orientation.ToString();
            // Booleans become 0 or 1, so IsRetry true sends retry=1; the enums below are sent as
            // their integer values.
            queryParameters["retry"] = RequestData.IsRetry ? 1 : 0;
            queryParameters["crop"] = (int)RequestData.AutoCrop;
            queryParameters["color"] = (int)RequestData.ColorConversion;
            queryParameters["text"] = RequestData.GenerateText;
            queryParameters["compression"] = (int)RequestData.Compression;
            queryParameters["pagenum"] = RequestData.PageNumber;
            return queryParameters;
        }

        /// <summary>
        /// Files being null selects the single-file upload built by the base; an empty ImagePath
        /// leaves the base request's UploadFilePath untouched.
        /// </summary>
        protected override RestRequest CreateRequestObject(Uri url)
        {
            if (RequestData.Files == null)
            {
                RestRequest request = base.CreateRequestObject(url);
                request.RequestType = RequestType.Upload;
                if (!string.IsNullOrEmpty(RequestData.ImagePath))
                {
                    request.UploadFilePath = RequestData.ImagePath;
                }
                return request;
            }
            // Every entry in Files becomes one part under the field name "file", added in list
            // order.
            MultiPartFormRestRequest restRequest = new MultiPartFormRestRequest(url, "POST", "application/json", null);
            restRequest.RequestType = RequestType.Upload;
            foreach (FileUploadRequestEntry entry in RequestData.Files)
            {
                // A non-blank ContentPath wins, and that part reads the file from disk when it is
                // written; otherwise the entry's ContentBytes are sent from memory.
                if (!string.IsNullOrWhiteSpace(entry.ContentPath))
                {
                    restRequest.StreamsToSend.Add(new FileStreamForUpload("file", entry.FileName, entry.ContentType, entry.ContentPath)
                    {
                        Entry = entry,
                        ProgressAction = (uploadEntry, progress) =>
                        {
                            // The lambda reads this service's ProgressAction each time a chunk is
                            // written, so a handler assigned after the request is built is still
                            // called.
                            ProgressAction?.Invoke(this, uploadEntry, progress);
                        }
                    });
                }
                else
                {
                    restRequest.StreamsToSend.Add(new MemoryStreamForUpload("file", entry.FileName, entry.ContentType, entry.ContentBytes)
                    {
                        Entry = entry,
                        ProgressAction = (uploadEntry, progress) =>
                        {
                            ProgressAction?.Invoke(this, uploadEntry, progress);
                        }
                    });
                }
            }
            return restRequest;
        }

        protected override void ParseResponseJsonData(string jsonString)
        {
            ResponseData = JsonConverter.DeserializeObject<ImportAppendImageResponse>(jsonString);
        }
        /// <summary>
        /// Encodes text as UTF-16 little-endian, two bytes per character, so "ab" becomes 4 bytes;
        /// null text yields null rather than an empty array.
        /// </summary>
        public static byte[] SerializeText(string text)
        {
            if (text == null) return null;
            return Encoding.Unicode.GetBytes(text);
        }

        /// <summary>
        /// Packs each rectangle into 8 bytes: X, Y, Width and Height, each cast to ushort and
        /// written in BitConverter's machine byte order, so values must fit 0 to 65535. For
        /// example, three rectangles give 24 bytes, and X = 300 on a little-endian device is
        /// written as 0x2C, 0x01. Null input yields null, and an empty list yields an empty array.
        /// </summary>
        public static byte[] SerializeTextLocations(IList<Core.Util.Rectangle> textLocations)
        {
            if (textLocations == null) return null;
            byte[] textLocationsSend = new byte[textLocations.Count * 4 * 2];
            int i = 0;
            foreach (var rec in textLocations)
            {
                var bytes = BitConverter.GetBytes((ushort)rec.X);
                textLocationsSend[i++] = bytes[0]; textLocationsSend[i++] = bytes[1];
                bytes = BitConverter.GetBytes((ushort)rec.Y);
                textLocationsSend[i++] = bytes[0]; textLocationsSend[i++] = bytes[1];
                bytes = BitConverter.GetBytes((ushort)rec.Width);
                textLocationsSend[i++] = bytes[0]; textLocationsSend[i++] = bytes[1];
                bytes = BitConverter.GetBytes((ushort)rec.Height);
                textLocationsSend[i++] = bytes[0]; textLocationsSend[i++] = bytes[1];
            }
            return textLocationsSend;
        }

        /// <summary>
        /// Multipart part that streams a file from the MvvmCross file store. Both services are
        /// resolved from the IoC container when the part is created, so they must be registered by
        /// then.
        /// </summary>
        protected class FileStreamForUpload : MultiPartFormRestRequest.FileStreamForUpload
        {
            public Action<FileUploadRequestEntry, HttpProgress> ProgressAction { get; set; }
            public FileUploadRequestEntry Entry { get; set; }
            private readonly IMvxFileStore _fileStore = Mvx.IoCProvider.Resolve<IMvxFileStore>();
            private readonly IImageProcessingUtil _imageProcessingUtil = Mvx.IoCProvider.Resolve<IImageProcessingUtil>();
            public FileStreamForUpload(string fieldName, string fileName, string contentType, string path)
                : base(fieldName, fileName, contentType, path)
            { 
            }

            public override void WriteTo(Stream stream)
            {
                // TryReadBinaryFile hands the open file to the callback and returns its result; a
                // false result ends in the MvxException below.
                bool success = _fileStore.TryReadBinaryFile(Path, fileStream =>
                {
                    Stream finalStream = fileStream;
                    // When rotation throws, the error is logged and the callback reports failure,
                    // so WriteTo throws and the upload fails instead of sending this part.
                    if (Entry.Degrees != 0)//need rotation
                    {
                        try
                        {
                            // The whole file is copied into memory because the rotation helper
                            // takes and returns a byte array; the copy is disposed once the
                            // rotated bytes exist.
                            MemoryStream copyStream = new MemoryStream();
                            fileStream.CopyTo(copyStream);
                            byte[] rotatedByte = _imageProcessingUtil.GetRotatedBy90(copyStream.ToArray(), Entry.Degrees);
                            copyStream.Dispose();
                            finalStream = new MemoryStream(rotatedByte);
                        }
                        catch (Exception e)
                        {
                            // Logging is skipped when no INLogUtil is registered; the failure
                            // still surfaces through the thrown exception.
                            if(Mvx.IoCProvider.CanResolve<INLogUtil>())
                            {
                                Mvx.IoCProvider.Resolve<INLogUtil>().Error(e.Message, "");
                            }
                            return false;
                        }
                    }
                    // Need to get rotated byte before streamSize calculation
                    long streamSize = finalStream.Length;
                    // Additional Data would be the image content bytes.
                    byte[] buf = new byte[4096];
                    int totalRead = 0;
                    int bytesRead = 0;
                    // Progress is cumulative after each write, so a 10000-byte image reports 4096,
                    // 8192 and 10000 of 10000. An empty stream writes nothing and reports no
                    // progress.
                    while ((bytesRead = finalStream.Read(buf, 0, buf.Length)) > 0)
                    {
                        totalRead += bytesRead;
                        stream.Write(buf, 0, bytesRead);
                        ProgressAction?.Invoke(Entry, new HttpProgress
                        {
                            TotalBytesToSend = (ulong)streamSize,
                            BytesSent = (ulong)totalRead
                        });
                    }

                    // Flush stream
                    stream.Flush();
                    return true;
                });
                if (!success)
                {
                    throw new MvxException("Failed to read file for upload at {0}", Path);
                }
            }
        }

        /// <summary>
        /// Multipart part for bytes already in memory; unlike the file part, a rotation error is
        /// not caught here and propagates out of WriteTo.
        /// </summary>
        protected class MemoryStreamForUpload : MultiPartFormRestRequest.MemoryStreamForUpload
        {
            public Action<FileUploadRequestEntry, HttpProgress> ProgressAction { get; set; }
            public FileUploadRequestEntry Entry { get; set; }
            private readonly IImageProcessingUtil _imageProcessingUtil = Mvx.IoCProvider.Resolve<IImageProcessingUtil>();
            public MemoryStreamForUpload(string fieldName, string fileName, string contentType, MemoryStream memoryStream)
                : base(fieldName, fileName, contentType, memoryStream)
            { 
            }

            public MemoryStreamForUpload(string fieldName, string fileName, string contentType, byte[] bytes)
                : base(fieldName, fileName, contentType, bytes ?? new byte[0])
            {
            }

            public override void WriteTo(Stream stream)
            {
                if (Entry.Degrees != 0)//need rotation
                {
                    // ToArray copies the full content regardless of stream position. The old
                    // stream is then disposed and MemoryStream is replaced, so the rotated copy is
                    // read from its start.
                    byte[] rotatedByte = _imageProcessingUtil.GetRotatedBy90(MemoryStream.ToArray(), Entry.Degrees);
                    MemoryStream.Dispose();
                    MemoryStream = new MemoryStream(rotatedByte);
                }

                // Need to get rotated byte before streamSize calculation
                long streamSize = MemoryStream.Length;
                // Additional Data would be the image content bytes.
                byte[] buf = new byte[4096];
                int totalRead = 0;
                int bytesRead = 0;
                while ((bytesRead = MemoryStream.Read(buf, 0, buf.Length)) > 0)
                {
                    totalRead += bytesRead;
                    stream.Write(buf, 0, bytesRead);
                    ProgressAction?.Invoke(Entry, new HttpProgress
                    {
                        TotalBytesToSend = (ulong)streamSize,
                        BytesSent = (ulong)totalRead
                    });
                }

                // Flush stream
                stream.Flush();
            }
        }
    }
}
