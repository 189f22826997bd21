/*
 * Represents one repository document for viewing, export and check-out. It holds the entry, file
 * name, extension and MIME type, audit reason, encryption flag and viewer callbacks. It builds
 * FileCacheRequest objects that pair a cache key with the web request the file cache manager will
 * send. Which request is built depends on PrintLfImages, RWSExporting and the RWS manager's
 * ShouldDownloadFileFromS3 flag. SetExtension and SetMimeType keep Extension and MimeType in step,
 * and the type tests and CanViewLocally read them to choose a viewer; GetWOPIDocPostHTML produces
 * a page that posts WOPI settings to an office host inside an iframe.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.Network.Edoc;
using Obnevio.Mobile.Core.Network.Print;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Document
{
    /// <summary>
    /// Serves as an ISignatureContainer through the Signatures collection, which starts empty and
    /// is never replaced.
    /// </summary>
    public class Edoc : UpdatableObject, ISignatureContainer, IDisposable
    {
        /// <summary>
        /// Resolved once when the instance is created; read only by the Iv getter to supply a
        /// per-entry default.
        /// </summary>
        readonly ISecurityUtil _securityUtil = MvvmCross.Mvx.IoCProvider.Resolve<ISecurityUtil>();

        /// <summary>
        /// Explicit IV set through Iv; while null, Iv falls back to the security utility's value
        /// for EntryId.
        /// </summary>
        private string _iv;


        /// <summary>
        /// Returns 0 when there is no Entry, and that 0 then appears in every cache key built here,
        /// e.g. "repoId=&amp;id=0".
        /// </summary>
        public int EntryId
        {
            get
            {
                return Entry != null ? Entry.Entity.EntryID : 0;
            }
        }

        public string EntryRepositoryId
        {
            get
            {
                return Entry != null ? Entry.Entity.RepositoryID : null;
            }
        }

        public Entry Entry { get; private set; }

        public string Filename { get; set; }

        /// <summary>
        /// -1 means no reason is selected; the constructor and ClearReason both restore it.
        /// </summary>
        public int AuditReasonId { get; private set; }

        public bool HasAuditReason { get; private set; }

        public string Extension { get; private set; }

        public DateTime? LastModified { get; set; }

        public string Comment { get; private set; }

        public string MimeType { get; set; }

        public string LocalLocation { get; set; }

        public string FileToken { get; set; }

        public bool IsSavedExternal { get; set; }

        /// <summary>
        /// NeedReason is true only when this dictionary is non-null and holds at least one reason.
        /// </summary>
        public Dictionary<int, string> ExportReasons { get; set; }

        public bool IsEncrypted { get; private set; }

        public bool PrintLfImages { get; set; }

        /// <summary>
        /// Read only by EdocRequest; CheckOutRequest ignores it and decides on the S3 flag alone.
        /// </summary>
        public bool RWSExporting = false;

        public bool IsOffline { get; set; }

        public int VersionNum { get; set; }

        public string UploadContent { get; set; }

        /// <summary>
        /// These delegates are supplied from outside and are not invoked anywhere in this class.
        /// </summary>
        public Func<int> GetCurrentPageFunc { get; set; }

        public Func<int> GetTotalPagesFunc { get; set; }

        public string PdfPassword { get; set; }

        public string PDFStreamPath { get; set; }

        public Func<int, Tuple<int, int>> GetPageSizeFunc { get; set; }

        public bool IsSignatureBurned { get; set; }

        public bool IsPdfTextModified { get; set; }

        public ObservableCollection<Signature> Signatures { get; } = new ObservableCollection<Signature>();

        /// <summary>
        /// Order matters here: the constructor reads EdocRequest, which uses IsOffline, Extension
        /// and IsEncrypted, so those are assigned first. At that point PrintLfImages and
        /// RWSExporting are still false, so the request probed is the plain GetExportFileEdocWS
        /// one.
        /// </summary>
        public Edoc(Entry entry, string extension = "", bool isEncrypted = false, bool isOffline = false, bool preferOfflineCache = true)
        {
            Entry = entry;

            if (entry != null)
            {
                Filename = entry.Entity.Name;
            }

            IsOffline = isOffline;
            SetExtension(extension);
            IsEncrypted = isEncrypted;
            AuditReasonId = -1;


            IFileCacheManager fileCacheManager = MvvmCross.Mvx.IoCProvider.Resolve<IFileCacheManager>();
            // With an offline cache preferred, the cache manager's record of whether the cached
            // file is encrypted overrides the isEncrypted argument; a null answer means no record,
            // and the argument stands.
            if (isOffline && preferOfflineCache)
            {
                bool? offlineEncryption = fileCacheManager.IsFileCacheEncrypted(EdocRequest);
                if (offlineEncryption != null)
                {
                    IsEncrypted = offlineEncryption.Value;
                }
            }
        }

        /// <summary>
        /// The reason id, flag and comment set here travel only in the GetExportFileEdocWS requests
        /// built by EdocRequest and CheckOutRequest.
        /// </summary>
        public void SetReason(int reasonId, string comment)
        {
            HasAuditReason = true;
            AuditReasonId = reasonId;
            Comment = comment;
        }

        public void ClearReason()
        {
            HasAuditReason = false;
            AuditReasonId = -1;
            Comment = null;
        }

        public bool NeedReason
        {
            get
            {
                return ExportReasons != null && ExportReasons.Count > 0;
            }
        }

        /// <summary>
        /// A blank extension leaves MimeType as it was. An extension MimeTypeUtil cannot map gives
        /// application/octet-stream, which IsText then treats as text unless the extension is lfb.
        /// </summary>
        public void SetExtension(string ext)
        {
            Extension = ext;
            if (string.IsNullOrWhiteSpace(Extension))
            {
                return;
            }

            var mimeType = MimeTypeUtil.GetMimeType(ext);
            if (!string.IsNullOrWhiteSpace(mimeType))
            {
                MimeType = mimeType;
            }
            else
            {
                MimeType = "application/octet-stream";
            }
        }

        /// <summary>
        /// The reverse of SetExtension: Extension takes the lookup result as returned, with no
        /// fallback value, and a blank MIME type leaves Extension unchanged.
        /// </summary>
        public void SetMimeType(string mimeType)
        {
            MimeType = mimeType;
            if (string.IsNullOrWhiteSpace(MimeType))
            {
                return;
            }

            var extension = MimeTypeUtil.GetExtension(MimeType);
            Extension = extension;
        }

        /// <summary>
        /// Builds a new request on each read. Every branch uses the same cache key: repository
        /// "r1", entry 42 and version 3 give "repoId=r1&amp;id=42&amp;version=3", and version 0
        /// drops the version part. The cache type is OfflineEdoc when IsOffline is set and Document
        /// otherwise.
        /// </summary>
        public FileCacheRequest EdocRequest
        {
            get
            {
                // The RWS path needs all three: RWSExporting set, an Entry present, and the RWS
                // manager asking for S3 downloads.
                var useRWS = RWSExporting && Entry != null && MvvmCross.Mvx.IoCProvider.Resolve<IRwsManager>().ShouldDownloadFileFromS3;

                IWebService export;

                // With PrintLfImages, the document is fetched as a PDF rendering: an RWS image
                // export with the PDF format, or the print export with PrintType.PDF.
                if (PrintLfImages)
                {
                    if (useRWS)
                    {
                        ExportEntryWS imagesExport = new ExportEntryWS()
                        {
                            RequestData = new ExportEntryRequest()
                            {
                                EntryIds = new int[] { EntryId },
                                ExportType = ExportType.IMAGE,
                                CompressionQuality = 100,
                                Formats = new int[] { (int)DocumentFormat.DOCUMENT_FORMAT_PDF }
                            }
                        };
                        imagesExport.RequestData.Print = true;
                        FileCacheRequest imagesObj = new FileCacheRequest(EntryId, IsOffline ? FileCacheType.OfflineEdoc : FileCacheType.Document, "repoId=" + EntryRepositoryId + "&id=" + EntryId + (VersionNum > 0 ? "&version=" + VersionNum : ""))
                        {
                            HttpRequest = imagesExport,
                            Extension = Extension,
                            NeedEncryption = IsEncrypted,
                        };
                        return imagesObj;
                    }
                    else
                    {
                        GetExportFilePrintWS imagesExport = new GetExportFilePrintWS()
                        {
                            RequestData = new GetExportFilePrintRequest()
                            {
                                DocumentId = EntryId,
                                Type = (int)PrintType.PDF,
                            }
                        };
                        FileCacheRequest imagesObj = new FileCacheRequest(EntryId, IsOffline ? FileCacheType.OfflineEdoc : FileCacheType.Document, "repoId=" + EntryRepositoryId + "&id=" + EntryId + (VersionNum > 0 ? "&version=" + VersionNum : ""))
                        {
                            HttpRequest = imagesExport,
                            Extension = Extension,
                            NeedEncryption = IsEncrypted,
                        };
                        return imagesObj;
                    }
                }
                // Without PrintLfImages, RWS exports the original format. Audit reason, comment
                // and version are sent only in the GetExportFileEdocWS request.
                if (useRWS)
                {
                    export = new ExportEntryWS()
                    {
                        RequestData = new ExportEntryRequest()
                        {
                            EntryIds = new int[] { EntryId },
                            ExportType = ExportType.EDOC,
                            CompressionQuality = 100,
                            Formats = new int[] { (int)DocumentFormat.DOCUMENT_FORMAT_ORIG },
                            Print = true
                        }
                    };
                }
                else
                {
                    export = new GetExportFileEdocWS()
                    {
                        RequestData = new GetExportFileEdocRequest()
                        {
                            EntryId = EntryId,
                            HasAuditReason = HasAuditReason,
                            AuditReasonId = AuditReasonId,
                            AuditComments = Comment,
                            Version = VersionNum,
                        }
                    };
                }

                FileCacheRequest obj = new FileCacheRequest(EntryId, IsOffline ? FileCacheType.OfflineEdoc : FileCacheType.Document, "repoId=" + EntryRepositoryId + "&id=" + EntryId + (VersionNum > 0 ? "&version=" + VersionNum : ""))
                {
                    HttpRequest = export,
                    Extension = Extension,
                    NeedEncryption = IsEncrypted,
                };
                return obj;
            }
        }

        /// <summary>
        /// Builds a new request on each read. On the RWS path it blocks on GetExportRequest's task
        /// through Result and passes this Edoc along, and it ignores PrintLfImages.
        /// </summary>
        public FileCacheRequest CheckOutRequest
        {
            get
            {
                if (Entry != null && MvvmCross.Mvx.IoCProvider.Resolve<IRwsManager>().ShouldDownloadFileFromS3)
                {
                    // The RWS check-out asks for the original format, matching Extension.
                    DownloadFileWS downloadFile = MvvmCross.Mvx.IoCProvider.Resolve<IRwsManager>().GetExportRequest(new int[] { EntryId }, ExportType.EDOC, DocumentFormat.DOCUMENT_FORMAT_ORIG, -1, 100, null, null, false, this).Result;

                    FileCacheRequest obj = new FileCacheRequest(EntryId, IsOffline ? FileCacheType.OfflineEdoc : FileCacheType.Document, "repoId=" + EntryRepositoryId + "&id=" + EntryId + (VersionNum > 0 ? "&version=" + VersionNum : ""))
                    {
                        HttpRequest = downloadFile,
                        Extension = Extension,
                        NeedEncryption = IsEncrypted,
                    };
                    return obj;
                }
                else
                {
                    IWebService export;

                    if (PrintLfImages)
                    {
                        export = new GetExportFilePrintWS()
                        {
                            RequestData = new GetExportFilePrintRequest()
                            {
                                DocumentId = EntryId,
                                Type = (int)PrintType.PDF,
                            }
                        };
                    }
                    else
                    {
                        export = new GetExportFileEdocWS()
                        {
                            RequestData = new GetExportFileEdocRequest()
                            {
                                EntryId = EntryId,
                                HasAuditReason = HasAuditReason,
                                AuditReasonId = AuditReasonId,
                                AuditComments = Comment,
                                Version = VersionNum,
                            }
                        };
                    }

                    // Uses FileCacheType.CheckOut here, whereas the RWS branch above uses
                    // OfflineEdoc or Document depending on IsOffline.
                    FileCacheRequest obj = new FileCacheRequest(EntryId, FileCacheType.CheckOut, "repoId=" + EntryRepositoryId + "&id=" + EntryId + (VersionNum > 0 ? "&version=" + VersionNum : ""))
                    {
                        HttpRequest = export,
                        Extension = Extension,
                        NeedEncryption = IsEncrypted,
                    };
                    return obj;
                }
            }
        }

        /// <summary>
        /// Has an empty body, so disposing an Edoc releases nothing.
        /// </summary>
        public void Dispose()
        {
        }

        public bool IsHtml
        {
            get
            {
                return MimeType == "text/html";
            }
        }

        /// <summary>
        /// The comparison ignores case. "TEXT/PLAIN" gives true, JavaScript and JSON count as text,
        /// and application/octet-stream counts as text unless Extension is "lfb" in any case.
        /// </summary>
        public bool IsText
        {
            get
            {
                if (string.IsNullOrWhiteSpace(MimeType))
                {
                    return false;
                }
                else
                {
                    string lowerCaseMimeType = MimeType.ToLowerInvariant();
                    if (lowerCaseMimeType.StartsWith("text/"))
                    {
                        return true;
                    }
                    else if (lowerCaseMimeType == "application/javascript" || lowerCaseMimeType == "application/json")
                    {
                        return true;
                    }
                    else if (lowerCaseMimeType == "application/octet-stream")
                    {
                        // If this is an LFB file we should open it in the web view, so count that as an exception to this test.
                        if (string.IsNullOrWhiteSpace(Extension) || Extension.ToLowerInvariant() != "lfb")
                        {
                            return true;
                        }
                    }

                    return false;
                }
            }
        }

        /// <summary>
        /// Entry 42 at version 3 gives "42_3", version 0 gives "42", and no Entry gives an empty
        /// string.
        /// </summary>
        public string WOPIFileId
        {
            get
            {
                if (Entry != null)
                {
                    return Entry.Entity.EntryID + (VersionNum != 0 ? "_" + VersionNum : "");
                }
                return "";
            }
        }

        /// <summary>
        /// Checks Entry first because GetWOPIDocPostHTML reads Entry.Entity directly and needs a
        /// non-null Entry.
        /// </summary>
        public string WOPIPostHTML
        {
            get
            {
                if (Entry != null)
                {
                    return GetWOPIDocPostHTML("view");
                }
                return "";
            }
        }

        /// <summary>
        /// Returns a page with an empty iframe named office_form and a hidden form that targets it.
        /// The script submits the form on DOMContentLoaded, so the host's browse response loads
        /// inside the iframe. Host, server, port, TLS and repository come from the user's WOPI
        /// settings, and readonly is "true" when the entry is checked out. The host field value
        /// depends on whether the platform is Windows. Doubled braces in the script produce literal
        /// braces in the interpolated string.
        /// </summary>
        public string GetWOPIDocPostHTML(string mode)
        {
            string host = BaseApp.Platform == PlatformType.Windows ? "https://WOPIHost" : "lfmobile://WOPIHost";

            return $@"<html ng-app=""app"" lang=""en-US"">
                    <body>
                        <iframe id=""office_form"" name=""office_form"" style=""width: 100%; height: 95%; border: none;""></iframe>
                        <form id=""office_frame"" target=""office_form"" method=""POST"" action=""{MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().WOPISetting.WOPIHost}/wopihost/browse"">
                            <input type=""hidden"" value=""{WOPIFileId}"" name=""file_id"">
                            <input type=""hidden"" value=""{Entry.Entity.WOPIToken}"" name=""access_token"">
                            <input type=""hidden"" value=""0"" name=""access_token_ttl"">
                            <input type=""hidden"" value=""{MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().WOPISetting.RepoServer}"" name=""server"">
                            <input type=""hidden"" value=""{MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().WOPISetting.RepoPort}"" name=""port"">
                            <input type=""hidden"" value=""{mode}"" name=""mode"">
                            <input type=""hidden"" value=""{MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().WOPISetting.RepoUseTls}"" name=""ssl"">
                            <input type=""hidden"" value=""{MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName}"" name=""repository"">
                            <input type=""hidden"" value=""{(Entry.Entity.IsCheckedOut ? "true" : "false")}"" name=""readonly"">
                            <input type=""hidden"" value=""{Entry.Entity.Extension}"" name=""extension"">
                            <input type='hidden' value='{host}' name='host'>
                            <input type='hidden' name='capability' value='2147482111'>
                        </form>
                        <script type=""text/javascript"">
                             document.addEventListener(""DOMContentLoaded"", function(event) {{ document.getElementById(""office_frame"").submit(); }});
                        </script>
                    </body>
                </html>";
        }

        /// <summary>
        /// Not interpolated: {0} is a placeholder the caller fills with a pixel height through
        /// string.Format, and it targets the iframe created by GetWOPIDocPostHTML.
        /// </summary>
        public string UpdateIFrameJavaScript
        {
            get
            {
                return "document.getElementById('office_form').style.height = '{0}px'";
            }
        }

        public bool IsRtf
        {
            get
            {
                return MimeType == "application/rtf";
            }
        }

        public bool IsImage
        {
            get
            {
                return MimeType != null && MimeType.StartsWith("image/");
            }
        }

        /// <summary>
        /// Either test is enough: an extension of "pdf" in any case, or a MIME type of
        /// application/pdf.
        /// </summary>
        public bool IsPdf
        {
            get
            {
                return (Extension != null && Extension.ToLower() == "pdf")
                    || (MimeType != null && MimeType.ToLowerInvariant() == "application/pdf");
            }
        }

        public bool IsEmail
        {
            get
            {
                return Extension != null && Extension.ToLower() == "msg";
            }
        }

        public bool IsVideo
        {
            get
            {
                return MimeType != null && MimeType.StartsWith("video/");
            }
        }

        public bool IsAudio
        {
            get
            {
                return MimeType != null && MimeType.StartsWith("audio/");
            }
        }

        /// <summary>
        /// CanShowOfficeWebView is checked first and guarantees an Entry before Entry.Entity is
        /// read. The WOPI extension list is matched against the entry's own extension, not against
        /// Extension, and PDFs never qualify even when listed.
        /// </summary>
        public bool IsOfficeOnlineSupported
        {
            get
            {
                return CanShowOfficeWebView && MimeType != null && MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().WOPISetting.ExtList.Contains(Entry.Entity.Extension) && !IsPdf;
            }
        }

        /// <summary>
        /// Every condition must hold: an Entry, both version flags, an entry that is not offline, a
        /// non-empty WOPI token, and a configured WOPI host.
        /// </summary>
        private bool CanShowOfficeWebView
        {
            get
            {
                return Entry != null && MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1030AndUp && MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsServerVersion103AndUp && !Entry.Entity.IsOffline && !string.IsNullOrEmpty(Entry.Entity.WOPIToken) && !string.IsNullOrEmpty(MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().WOPISetting.WOPIHost);
            }
        }

        /// <summary>
        /// On iOS this is true for any type. On Windows, RTF is added to the listed kinds.
        /// Elsewhere, an RTF document, for example, gives false.
        /// </summary>
        public bool CanViewLocally
        {
            get
            {
                if (IsText || IsImage || IsAudio || IsVideo || IsPdf || IsOfficeOnlineSupported || IsEmail)
                {
                    return true;
                }
                if (IsRtf && BaseApp.Platform == PlatformType.Windows)
                {
                    return true;
                }

                if (BaseApp.Platform == PlatformType.iOS)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// An explicit value wins. Otherwise the security utility is asked again on each read, and
        /// setting null restores that fallback.
        /// </summary>
        public string Iv
        {
            get
            {
                return _iv ?? _securityUtil.GetEdocIv(EntryId);
            }
            set
            {
                _iv = value;
            }
        }
    }
}
