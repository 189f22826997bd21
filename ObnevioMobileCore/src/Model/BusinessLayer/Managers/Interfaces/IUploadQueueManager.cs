/*
 * Declares the queue of document uploads, held in Uploads keyed by int. EnqueueNewDocumentAsync
 * adds a NewDocument. The two UpdateStatusesReturnNoFurtherUpdateAsync overloads take statuses
 * either as an int-keyed ImportJobStatus map or as task-manager statuses. DataSourceUpdated and
 * OnUpdated sit beside them for change signalling. The cancel members report back through
 * callbacks, not return values, and IsPaused can be set directly or through DefaultUpdateIsPaused.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Network.Upload;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces
{
    public interface IUploadQueueManager
    {
        bool AreAllDocumentsUploaded { get; }

        bool IsPaused { get; set; }

        Dictionary<int, Contracts.Upload> Uploads { get; }

        event System.EventHandler DataSourceUpdated;

        void CancelAllUploadingDocuments(System.Action finishCallback);

        void CancelDocumentUpload(int id, System.Action<bool> unlockCallback);

        void DefaultUpdateIsPaused();

        Task EnqueueNewDocumentAsync(NewDocument newDocument);

        void EnsureUploadsLoaded();

        void HandleLogout(LogoutMessage message);

        bool IsDocumentInProgress(int documentId);

        bool IsDocumentUploading(int documentId);

        Task MarkDocumentAsCompletedAsync(int documentId);

        void OnUpdated();

        bool RemoveDocument(int id, bool removeQueue = false);

        Task<bool> UpdateStatusesReturnNoFurtherUpdateAsync(Dictionary<int, ImportJobStatus> statuses);

        Task<bool> UpdateStatusesReturnNoFurtherUpdateAsync(List<Managers.TaskManager.AsyncOpStatusForClient> statuses);

        void UpdateDocumentIdForRws(Managers.TaskManager.AsyncOpStatusForClient status);

        void UpdateUpload(int pseudoDocId, string token);
    }
}
