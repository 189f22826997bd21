/*
 * Defines the request for asynchronous image saving, its resume variant, and the status extras
 * that echo the parameters back with per-job states. ImportImageWS posts an ImportImageRequest and
 * ResumeSaveImageAsyncWS posts a ResumeImageRequest, and each returns a string.
 */
using Obnevio.Mobile.Core.Util;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Upload
{
    /// <summary>
    /// Request for ImportImageWS
    /// </summary>
    public class ImportImageRequest
    {
        public ImportImageParameters args { get; set; }
        public class ImportImageParameters
        {
            public int DocumentId { get; set; }
            public bool skipImageProcessingCheck { get; set; }
            /// <summary>
            /// Orientation and TempFileTokens start as empty lists rather than null, so callers can
            /// add to them directly.
            /// </summary>
            public List<string> Orientation { get; set; } = new List<string>();
            /// <summary>
            /// Retry and AutoUnlock default to 1 and true when the caller leaves them unset.
            /// </summary>
            public int Retry { get; set; } = 1;
            public int Color { get; set; }
            public int CropType { get; set; }
            public int Text { get; set; }
            public bool NewVersion { get; set; }
            public string Token { get; set; }
            public List<string> TempFileTokens { get; set; } = new List<string>();
            public bool TempFileCleanUp { get; set; }
            public bool AutoUnlock { get; set; } = true;
        }


        public string repository { get; set; }
    }

    /// <summary>
    /// Request for ResumeSaveImageAsyncWS
    /// </summary>
    public class ResumeImageRequest : ImportContextRequest
    {
        public string repository { get; set; }
    }

    public class ImportImageStatusExtraInfo
    {
        public bool VolumeFailure { get; set; }
        public string VolumesString { get; set; }
        /// <summary>
        /// Uses the same ImportImageParameters type that the request sends.
        /// </summary>
        public ImportImageRequest.ImportImageParameters Param { get; set; }
        /// <summary>
        /// Each JobStatus pairs an image processing state with an upload state.
        /// </summary>
        public List<JobStatus> Jobstatus { get; set; }
        public int ParentFolderId { get; set; }
        public string DocumentName { get; set; }
        public string Volume { get; set; }
    }
    public class JobStatus
    {
        /// <summary>
        /// Public fields rather than properties, unlike the other payload types in this file.
        /// </summary>
        public ImageProcessingState imageprocessstate;
        public UploadState uploadstate;
    }
    /// <summary>
    /// API for import image
    /// </summary>
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/SaveImageAsync")]
    public class ImportImageWS : JsonWebService<ImportImageRequest, string>
    {

    }

    /// <summary>
    /// API for resume image
    /// </summary>
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/ResumeSaveImageAsync")]
    public class ResumeSaveImageAsyncWS : JsonWebService<ResumeImageRequest, string>
    {

    }
}
