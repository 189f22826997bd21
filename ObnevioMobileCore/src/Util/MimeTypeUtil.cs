using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Resources;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Mobile.Core.Util
{
    /// <summary>
    /// Maps file extensions to MIME types and back. Extensions are given and returned without the
    /// leading dot (a leading dot is accepted); an unknown extension or type gives null.
    /// </summary>
    public static class MimeTypeUtil
    {
        /// <summary>
        /// The first extension listed for a type is the one GetExtension returns for it.
        /// </summary>
        private static readonly List<KeyValuePair<string, string>> ExtensionTypes = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("pdf", "application/pdf"),
            new KeyValuePair<string, string>("txt", "text/plain"),
            new KeyValuePair<string, string>("text", "text/plain"),
            new KeyValuePair<string, string>("log", "text/plain"),
            new KeyValuePair<string, string>("csv", "text/csv"),
            new KeyValuePair<string, string>("htm", "text/html"),
            new KeyValuePair<string, string>("html", "text/html"),
            new KeyValuePair<string, string>("css", "text/css"),
            new KeyValuePair<string, string>("js", "text/javascript"),
            new KeyValuePair<string, string>("xml", "text/xml"),
            new KeyValuePair<string, string>("xml", "application/xml"),
            new KeyValuePair<string, string>("json", "application/json"),
            new KeyValuePair<string, string>("rtf", "application/rtf"),
            new KeyValuePair<string, string>("jpg", "image/jpeg"),
            new KeyValuePair<string, string>("jpeg", "image/jpeg"),
            new KeyValuePair<string, string>("jpe", "image/jpeg"),
            new KeyValuePair<string, string>("png", "image/png"),
            new KeyValuePair<string, string>("gif", "image/gif"),
            new KeyValuePair<string, string>("bmp", "image/bmp"),
            new KeyValuePair<string, string>("tif", "image/tiff"),
            new KeyValuePair<string, string>("tiff", "image/tiff"),
            new KeyValuePair<string, string>("heic", "image/heic"),
            new KeyValuePair<string, string>("svg", "image/svg+xml"),
            new KeyValuePair<string, string>("doc", "application/msword"),
            new KeyValuePair<string, string>("dot", "application/msword"),
            new KeyValuePair<string, string>("docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document"),
            new KeyValuePair<string, string>("xls", "application/vnd.ms-excel"),
            new KeyValuePair<string, string>("xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"),
            new KeyValuePair<string, string>("ppt", "application/vnd.ms-powerpoint"),
            new KeyValuePair<string, string>("pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation"),
            new KeyValuePair<string, string>("odt", "application/vnd.oasis.opendocument.text"),
            new KeyValuePair<string, string>("ods", "application/vnd.oasis.opendocument.spreadsheet"),
            new KeyValuePair<string, string>("msg", "application/vnd.ms-outlook"),
            new KeyValuePair<string, string>("eml", "message/rfc822"),
            new KeyValuePair<string, string>("zip", "application/zip"),
            new KeyValuePair<string, string>("mp3", "audio/mpeg"),
            new KeyValuePair<string, string>("wav", "audio/wav"),
            new KeyValuePair<string, string>("m4a", "audio/mp4"),
            new KeyValuePair<string, string>("mp4", "video/mp4"),
            new KeyValuePair<string, string>("mov", "video/quicktime"),
            new KeyValuePair<string, string>("avi", "video/x-msvideo"),
            new KeyValuePair<string, string>("wmv", "video/x-ms-wmv"),
        };

        /// <summary>
        /// The MIME type of an extension such as "pdf" or ".pdf"; null when it is unknown.
        /// </summary>
        public static string GetMimeType(string extension)
        {
            if (string.IsNullOrWhiteSpace(extension))
            {
                return null;
            }
            var ext = extension.Trim().TrimStart('.').ToLowerInvariant();
            return ExtensionTypes.Where(p => p.Key == ext).Select(p => p.Value).FirstOrDefault();
        }

        /// <summary>
        /// The usual extension, without a dot, of a MIME type such as "application/pdf"; parameters
        /// such as "; charset=utf-8" are ignored. Null when the type is unknown.
        /// </summary>
        public static string GetExtension(string mimeType)
        {
            if (string.IsNullOrWhiteSpace(mimeType))
            {
                return null;
            }
            var type = mimeType.Split(';')[0].Trim().Trim('"').ToLowerInvariant();
            return ExtensionTypes.Where(p => p.Value == type).Select(p => p.Key).FirstOrDefault();
        }

        /// <summary>
        /// Whether a MIME type such as "image/png" is an image type.
        /// </summary>
        public static bool IsImage(string mimeType)
        {
            return !string.IsNullOrWhiteSpace(mimeType) && mimeType.Trim().StartsWith("image/", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Tells the user that no app on the device can open the document.
        /// </summary>
        public static void ShowNoAppCanOpenError()
        {
            Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(Strings.MSG_NO_APP_CAN_OPEN_EDOC);
        }
    }
}
