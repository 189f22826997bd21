using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Network.Edoc;
using Obnevio.Mobile.Core.Network.Metadata;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Setting.RwsManager;
using ExportTypes = Obnevio.Mobile.Core.Network.Edoc.ExportType;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces
{
    /// <summary>
    /// Contract that chooses between the RWS endpoints and older APIs for each feature, based on
    /// the API list from RetrieveApiList.
    /// </summary>
    public interface IRwsManager
    {
        /// <summary>
        /// retrieves available apis
        /// </summary>
        /// <param name="customerId">validate whether apis are available for particular server</param>
        Task RetrieveApiList(string customerId);

        /// <summary>
        /// Whether the handler with this id is listed as available.
        /// </summary>
        bool IsRwsHandlerAvailable(int id);

        /// <summary>
        /// Relative path of the handler with this id.
        /// </summary>
        string RwsRelativePath(int id);

        /// <summary>
        /// Whether to use RWS endpoint (avaialble rws url always returns false unless for gettileendpoint)
        /// </summary>
        bool ShouldDownloadFileFromS3 { get; }

        /// <summary>
        /// whether should use upload from cis, sdk or sdk with rws
        /// </summary>
        bool ShouldUseRwsUpload { get; }

        /// <summary>
        /// whether should use rws to copy and move, sdk copy and move is unsupported
        /// </summary>
        bool SHouldUseRwsMoveCopy { get; }

        /// <summary>
        /// whether should use rws to delete, sdk delete is unsupported
        /// </summary>
        bool SHouldUseRwsDelete { get; }

        /// <summary>
        /// whether should use rws to lock or unlock entries
        /// </summary>
        bool ShouldUseRWSLock { get; }

        /// <summary>
        /// whether should use rws to search
        /// </summary>
        bool ShouldUseRWSSearch { get; }

        /// <summary>
        /// check whether should use rws for set or get value of particular handlers
        /// </summary>
        /// <param name="ws">WebServices instance to check</param>
        /// <returns>should use rws?</returns>
        bool ShouldUseRWS(WebServices ws);

        /// <summary>
        /// whether should use rws to retrive tile
        /// </summary>
        bool ShouldUseRwsGetTileData { get; }

        /// <summary>
        /// whether to use cis instead of legacy apis to upload a document if it's available, true for 10.3+ and when RWS is not used
        /// </summary>
        bool IsDoingCisUpload { get; set; }

        /// <summary>
        /// whether we should use rws for getting repos and forms list
        /// </summary>
        bool ShouldUseRwsGetRepoAndFormList { get; }

        /// <summary>
        /// whether rws is on or not
        /// </summary>
        bool IsRwsOn { get; }

        /// <summary>
        /// resetting the rws usage and available api, used in logout and login
        /// </summary>
        void Reset();

        /// <summary>
        /// Same as private GetExportEntry except that provides simplified interface with some default arguments
        /// for its use case and to reduce amount of call sites need to be changed for successful handling of 
        /// incompetent exports.
        /// Used more often for use case more about getting a file to open, better used with downloadAsync.
        /// </summary>
        /// <param name="entryIds">document id to export, must have</param>
        /// <param name="exportType">type to export, must have</param>
        /// <param name="format">expected format</param>
        /// <param name="pageNum">page number, defaulted at -1</param>
        /// <param name="compressQuality">compression level default at 100</param>
        /// <param name="succeessAction">action when export succeeded</param>
        /// <param name="failAction">action when export encountered error</param>
        /// <param name="retry">sign to see if retrying the export again</param>
        /// <param name="edoc">edoc of document needs to be exported</param>
        /// <returns>DownloadFileWS object that contains url getting the requested file</returns>
        Task<DownloadFileWS> GetExportRequest(int[] entryIds, ExportTypes exportType, DocumentFormat format, int pageNum = -1, int compressQuality = 100, Action succeessAction = null, Action failAction = null, bool retry = false, Model.BusinessLayer.Document.Edoc edoc = null);

        /// <summary>
        /// Export document from rws endpoint in the offline case
        /// </summary>
        /// <param name="ws">Information about the export file</param>
        /// <param name="entryIds">IDs of the entries being exported</param>
        /// <param name="exportType">Type of the export. Get edoc or generate thumbnail or generate text</param>
        /// <param name="format">The format for the export document</param>
        /// <param name="pageNum">The page needs to be export</param>
        /// <param name="compressQuality">Compression quailty of the document</param>
        /// <param name="succeessAction">Action taken when export succeeded</param>
        /// <param name="failAction">Action taken when export failed</param>
        /// <param name="retry">Whether retry for the export if export failed</param>
        /// <param name="edoc">The edoc of document exporting</param>
        /// <returns>The export request of the document</returns>
        Task<DownloadFileWS> GetExportResult(ExportEntryWS ws, int[] entryIds, ExportTypes exportType, DocumentFormat format, int pageNum = -1, int compressQuality = 100, Action succeessAction = null, Action failAction = null, bool retry = false, Model.BusinessLayer.Document.Edoc edoc = null);

        /// <summary>
        /// Set the audit reason for the entry if it needs it.
        /// </summary>
        /// <param name="token">access token</param>
        /// <param name="entryId">id of the entry that may need an audit reason</param>
        /// <param name="ExportReasons">A dictionary indexed by entry id that contains user-created audit reasons mapped against the entry they are associated with.</param>
        /// <param name="succeessAction">Call back action when successful.</param>
        /// <param name="failAction">Call back when failed.</param>
        Task SetAuditReasonIfRequired(string token, int entryId, Dictionary<int, string> ExportReasons, Action succeessAction, Action failAction);

        /// <summary>
        /// Stores the audit reason for entryId.
        /// </summary>
        Task SetAuditReason(string token, int entryId, Dictionary<int, string> ExportReasons, Action succeessAction, Action failAction);

        /// <summary>
        /// Builds the location values from metadata for RWS.
        /// </summary>
        Dictionary<string, object> GetRwsGeoLocation(Model.BusinessLayer.Metadata.Metadata metadata);

        /// <summary>
        /// transform metadata to MetadataChanges used for RWS
        /// </summary>
        /// <param name="metadata">metadata being transformed</param>
        /// <returns>MetadataChange instance that can be used to update RWS metadata</returns>
        UpdateMetadataRequest.MetadataChanges GetRwsMetaData(Model.BusinessLayer.Metadata.Metadata metadata);
    }
}
