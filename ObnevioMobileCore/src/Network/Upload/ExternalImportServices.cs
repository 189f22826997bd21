using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using MvvmCross;
using System;

namespace Obnevio.Mobile.Core.Network.Upload
{
    #region BeginExternalImport
    /// <summary>
    /// Starts an external import into folderId; the returned ImportToken is used by the progress,
    /// retrieve, cancel and finish calls below.
    /// </summary>
    public class BeginExternalImportRequest : BaseRepositoryRequest
    {
        public int folderId { get; set; }
    }

    public class BeginExternalImportResponse
    {
        public string ImportToken { get; set; }
    }

    [RelativePath(@"WebAccessMobile/WebAccessMobileService/Document.ashx/BeginExternalImport")]
    public class BeginExternalImportWS : JsonWebService<BeginExternalImportRequest, BeginExternalImportResponse> {
        

    }
    #endregion

    #region GetExternalImportProgress
    /// <summary>
    /// Request shared by every call made after the import has begun; importToken must be the value
    /// BeginExternalImportWS returned.
    /// </summary>
    public class BaseExternalImportRequest : BaseRepositoryRequest
    {
        public string importToken { get; set; }
    }
    public class UploadFileProgressData
    {
        /// <summary>
        /// Specifies the current action performed.
        /// </summary>
        public string Action { get; set; }

        /// <summary>
        /// True indicates the upload process is already done.
        /// </summary>
        public bool Complete { get; set; }

        /// <summary>
        /// Specifies the different stages. All attachments, must go through all the stages in the correct order.
        /// </summary>
        public int Stage { get; set; }
        /// <summary>
        /// Indicates the progress expressed as a percentage.
        /// </summary>
        public int TotalPercentage { get; set; }

        /// <summary>
        /// Specifies the first error encountered by one of the attachments.
        /// </summary>
        public string Error { get; set; }
        /// <summary>
        /// Number of files
        /// </summary>
        public int FileCount { get; set; }

        /// <summary>
        /// Specify the file now being uploaded.
        /// </summary>
        public int CurrentFileIndex { get; set; }

        /// <summary>
        /// Specifies the progress for the attachment being uploaded.
        /// </summary>
        public int CurrentFilePercentage { get; set; }

        /// <summary>
        /// Name of the current file being uploaded.
        /// </summary>
        public string CurrentFileName { get; set; }
    }


    /// <summary>
    /// Poll this until Complete is true; Error holds the first failure any attachment reported.
    /// </summary>
    [RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/GetExternalImportProgress")]
    public class GetExternalImportProgressWS : JsonWebService<BaseExternalImportRequest, UploadFileProgressData> {
        

    }

    #endregion

    #region RetriveExternalImportedFiles
    public class PublicFileInfo
    {
        public string FileName { get; set; }
        public string Extension { get; set; }
        public string MimeType { get; set; }
        public string FileToken { get; set; }
    }

    /// <summary>
    /// Returns the imported files with a FileToken for each.
    /// </summary>
    [RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/RetriveExternalImportedFiles")]
    public class RetriveExternalImportedFilesWS : JsonWebService<BaseExternalImportRequest, PublicFileInfo[]>
    {
        
    }
    #endregion

    #region CancelExternalImport
    /// <summary>
    /// The response is a single bool.
    /// </summary>
    [RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/CancelExternalImport")]
    public class CancelExternalImportWS : JsonWebService<BaseExternalImportRequest, bool> { }
    #endregion

    #region FinishExternalImport
    /// <summary>
    /// Closes the import named by importToken; the response is a single bool.
    /// </summary>
    [RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/FinishExternalImport")]
    public class FinishExternalImportWS : JsonWebService<BaseExternalImportRequest, bool> { }
    #endregion
}
