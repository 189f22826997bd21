using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Operation.FormOperation;
using Obnevio.Mobile.Core.Util;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces
{
    /// <summary>
    /// Contract for offline forms: business processes, drafts and worker resume tasks, each keyed
    /// by its id together with the form server url.
    /// </summary>
    public interface IOfflineFormManager
    {
        /// <summary>
        /// Whether the form manager is uploading form
        /// </summary>
        bool IsUploadingForms { get; }

        /// <summary>
        /// Number of offline form instances with errors
        /// </summary>
        int OfflineErrorInstanceCount { get; }

        /// <summary>
        /// Number of offline tasks
        /// </summary>
        int OfflineTaskCount { get; }

        /// <summary>
        /// offline tasks and instances count
        /// </summary>
        event System.EventHandler<int> OfflineCountsUpdated;

        /// <summary>
        /// a draft form got deleted so cache should update
        /// </summary>
        event System.EventHandler<OfflineDraftFormEntity> OfflineDraftFormRemoved;

        /// <summary>
        /// An offline form is added to the repository
        /// </summary>
        event System.EventHandler<OfflineFormEntity> OfflineFormAdded;

        /// <summary>
        /// a form instance got deleted so cache should update
        /// </summary>
        event System.EventHandler<FormInstanceEntity> OfflineFormInstanceRemoved;

        /// <summary>
        /// An offline form is removed from the repository
        /// </summary>
        event System.EventHandler<OfflineFormEntity> OfflineFormRemoved;

        /// <summary>
        /// An offline task is added to the repository
        /// </summary>
        event System.EventHandler<OfflineTaskEntity> OfflineTaskAdded;

        /// <summary>
        /// An offline task is removed from the repository
        /// </summary>
        event System.EventHandler<OfflineTaskEntity> OfflineTaskRemoved;

        /// <summary>
        /// An offline form instance is added
        /// </summary>
        event System.EventHandler<FormInstanceEntity> OnOfflineFormInstanceAdd;

        /// <summary>
        /// Cancels updating all forms and tasks
        /// </summary>
        void CancelAll();

        /// <summary>
        /// Cancel operation for make offline business process
        /// </summary>
        /// <param name="bpDc">business process to cancel</param>
        /// <param name="formServerUrl">form server url</param>
        void CancelMakeOffline(BusinessProcessDC bpDc, string formServerUrl);

        /// <summary>
        /// Cancel operation for make offline for draft
        /// </summary>
        /// <param name="draftDC">draft to cancel</param>
        /// <param name="formServerUrl">form server url</param>
        void CancelMakeOffline(DraftDC draftDC, string formServerUrl);

        /// <summary>
        /// Cancel operation for make offline worker resume
        /// </summary>
        /// <param name="wrDc">work resume to cancel</param>
        /// <param name="formServerUrl">form server url</param>
        void CancelMakeOffline(WorkerResumeDC wrDc, string formServerUrl);

        /// <summary>
        /// Return all offline form instances
        /// </summary>
        /// <returns>all offline form instances</returns>
        IEnumerable<FormInstanceEntity> GetAllOfflineFormInstances();

        /// <summary>
        /// Get the Auto offline Forms Business Processes
        /// </summary>
        /// <returns>A task with list of DataContract</returns>
        Task<List<BusinessProcessDC>> GetAutoOfflineBusinessProcessesAsync();

        /// <summary>
        /// Asynchronously Download Background Offline draft list
        /// </summary>
        /// <returns>list of forms drafts</returns>
        Task<List<DraftDC>> GetAutoOfflineFormsDraftsAsync();

        /// <summary>
        /// Return a draft.
        /// </summary>
        /// <param name="draftId">draft id</param> 
        /// <param name="formServerUrl">form server url</param> 
        /// <returns>draft</returns>
        OfflineDraftFormEntity GetOfflineDraftForm(int draftId, string formServerUrl);

        /// <summary>
        /// Return the offline form entity by offline form id.
        /// </summary>
        /// <param name="offlineFormId">form offline id</param>
        /// <returns>offline form</returns>
        OfflineFormEntity GetOfflineForm(int offlineFormId);

        /// <summary>
        /// Return offline form entity by bp id.
        /// </summary>
        /// <param name="bpId">bp id</param>
        /// <param name="formServerUrl">form server url</param>
        /// <returns>offline form</returns>
        OfflineFormEntity GetOfflineForm(int bpId, string formServerUrl);

        /// <summary>
        /// Get a list of OfflineFormEntities with a filter
        /// </summary>
        /// <param name="filter">A predicate to filter the results</param>
        /// <param name="showAll">True to show all forms from all logins, false otherwise</param>
        /// <param name="formsServerFilter">form server we want to filter on</param>
        /// <returns>a list of OfflineFormEntities which match the filter</returns>
        List<OfflineFormEntity> GetOfflineFormEntities(Predicate<OfflineFormEntity> filter, bool showAll, string formsServerFilter = "");

        /// <summary>
        ///  Return offline form instance.
        /// </summary>
        /// <param name="instanceId">instance id</param> 
        /// <returns>Offline form instance</returns>
        FormInstanceEntity GetOfflineFormInstance(int instanceId);

        /// <summary>
        /// Get the offline form instance from a draft id.
        /// </summary>
        /// <param name="draftId">Draft id</param>
        /// <returns>Offline form instance.</returns>
        FormInstanceEntity GetOfflineFormInstanceFromDraftId(int draftId);

        /// <summary>
        /// Return offline form instance from offline form entity.
        /// </summary>
        /// <param name="entity">offline form entity</param> 
        /// <returns>offline form instance</returns>
        FormInstanceEntity GetOfflineFormInstanceFromEntity(OfflineFormEntity entity);

        /// <summary>
        /// Return a list of all offline form entities.
        /// </summary>
        /// <param name="showAll">True to show all forms from all logins, false otherwise.</param>
        /// <param name="formsServerFilter">form server we want to filter on</param>
        /// <returns>a list of offline form entities.</returns>
        List<OfflineFormEntity> GetOfflineForms(bool showAll, string formsServerFilter = "");

        /// <summary>
        /// Return an offline task entity.
        /// </summary>
        /// <param name="workerResumeId">offline id of the task</param>
        /// <param name="formServerUrl">form server url</param>
        /// <param name="ignoreExpired">whether we should ignore expired task</param>
        /// <returns>offline task entity</returns>
        OfflineFormEntity GetOfflineTask(string workerResumeId, string formServerUrl, bool ignoreExpired = true);

        /// <summary>
        /// Return the list of all offline task entities.
        /// </summary>
        /// <param name="showAll">True to show all forms from all logins, false otherwise.</param>
        /// <param name="formsServerFilter">form server we want to filter on</param>
        /// <returns>a list of offline tasks entities.</returns>
        List<OfflineTaskEntity> GetOfflineTasks(bool showAll, string formsServerFilter = "");

        /// <summary>
        /// Retrieve UserTimeZone from database
        /// </summary>
        /// <returns>timezone</returns>
        Task<string> GetUserTimeZone();

        /// <summary>
        /// True if BP offline data is present in forms offline file structure.
        /// False otherwise.
        /// </summary>
        /// <param name="bpId">BP is to check.</param>
        /// <param name="formServerUrl">form server url</param> 
        /// <returns>True if offline data is persent, false otherwise.</returns>
        bool HasOfflineData(int bpId, string formServerUrl = null);

        /// <summary>
        /// Make forms entity available to users offline
        /// </summary>
        /// <param name="dc">Data contract for the entity to make offline</param>
        /// <param name="formServerUrl">Forms server url</param>
        /// <param name="doneAction">Action on offlining finish</param>
        /// <param name="failAction">Action on offlining fail</param>
        /// <param name="progressAction">Acction on progress update</param>
        /// <typeparam name="T">Data contract of the entity to make offline</typeparam>
        void MakeOffline<T>(T dc, string formServerUrl, Action doneAction, Action<Error> failAction, Action<double> progressAction = null) where T : IOfflineEntity;

        /// <summary>
        /// Make BP, LF form available to user offline.
        /// </summary>
        /// <param name="bpDc">API Data object containing form and process data.</param>
        /// <param name="formServerUrl">the url of the formserver.</param>
        /// <param name="signature">signature of the worker completing the BP.</param>
        /// <param name="doneAction">action when bp is made offline successfully</param>
        /// <param name="failAction">action for error when making bp offline</param>
        /// <param name="progressAction">action for adding more progress for making bp offline</param>
        void MakeOffline(BusinessProcessDC bpDc, string formServerUrl, SignatureDC signature, Action doneAction, Action<Error> failAction, Action<double> progressAction = null);

        /// <summary>
        /// Make Drafts, LF form available to user offline.
        /// </summary>
        /// <param name="dftDc">API Data object containing draft and process data.</param>
        /// <param name="formServerUrl">the url of the formserver.</param>
        /// <param name="signature">signature of the worker completing the draft.</param>
        /// <param name="doneAction">action when draft is made offline successfully</param>
        /// <param name="failAction">action for error when making draft offline</param>
        /// <param name="progressAction">action for adding more progress for making draft offline</param>
        void MakeOffline(DraftDC dftDc, string formServerUrl, SignatureDC signature, Action doneAction, Action<Error> failAction, Action<double> progressAction = null);

        /// <summary>
        /// Make Worker Resume, LF form available to user offline.
        /// </summary>
        /// <param name="wrDc">API Data object containing form and process data.</param>
        /// <param name="formServerUrl">the url of the formserver.</param>
        /// <param name="signature">signature of the worker completing the worker resume.</param>
        /// <param name="doneAction">action when worker resume is made offline successfully</param>
        /// <param name="failAction">action for error when making worker resume offline</param>
        /// <param name="progressAction">action for adding more progress for making worker resume offline</param>
        void MakeOffline(WorkerResumeDC wrDc, string formServerUrl, SignatureDC signature, Action doneAction, Action<Error> failAction, Action<double> progressAction = null);

        /// <summary>
        /// Make offline async method for draft
        /// </summary>
        /// <param name="draftDc">DraftDC to make offline</param>
        /// <param name="formServerUrl">Form Server url</param>
        /// <param name="formDc">FormDC to make offline</param>
        /// <returns>Task for make draft offline</returns>
        Task<Error> MakeOfflineAsync(DraftDC draftDc, string formServerUrl, FormDC formDc);

        /// <summary>
        /// Make offline async method for worker resume
        /// </summary>
        /// <param name="workerResumeDc">Worker resume to make offline</param>
        /// <param name="formServerUrl">Form Server url</param>
        /// <param name="formDc">FormDC to make offline</param>
        /// <returns>Task for make worker resume offline</returns>
        Task<Error> MakeOfflineAsync(WorkerResumeDC workerResumeDc, string formServerUrl, FormDC formDc);

        /// <summary>
        /// Mark an existing offline form as deprecated.
        /// </summary>
        /// <param name="instance">instance to mark as deprecated</param>
        /// <param name="isExpired">whether the cause of deprecation is expiration</param>
        void MarkAsDeprecated(FormInstanceEntity instance, bool isExpired);

        /// <summary>
        /// Reload database
        /// </summary>
        void ReloadFromDatabase();

        /// <summary>
        /// Remove a form instance
        /// </summary>
        /// <param name="instanceId">form instance id</param> 
        void RemoveFormInstance(int instanceId);

        /// <summary>
        /// Remove an offline form from the database and the disk.
        /// </summary>
        /// <param name="offlineFormId">Offline form id.</param>
        void RemoveOffline(int offlineFormId);

        /// <summary>
        /// Remove an offline form that is going to start the process on top of existing one
        /// </summary>
        /// <param name="offlineFormId">offline form id</param>
        void RemoveOfflineFromStartProcess(int offlineFormId);

        /// <summary>
        /// Remove outdated forms
        /// </summary>
        /// <returns>task for remving outdated forms</returns>
        Task RemoveOutedatedFormsAsync();

        /// <summary>
        /// Save Offline form instance to DB.
        /// </summary>
        /// <param name="instance">instance to save</param>
        /// <exception cref="Exception">Error reading draft and/or error saving form to disk.</exception>
        void SaveOfflineFormInstance(FormInstanceEntity instance);

        /// <summary>
        /// Whether a deprecated instance should be kept in offline task list or offline drafts.
        /// </summary>
        /// <param name="instance">deprecated instance to check</param>
        /// <returns>Keep?</returns>
        bool ShouldKeepDeprecatedInstance(FormInstanceEntity instance);

        /// <summary>
        /// Submit draft/WR.
        /// </summary>
        /// <param name="entity">OfflineFormEntity for draft/WR to submit.</param>
        /// <returns>operation for uploading</returns>
        /// <exception cref="Exception">Error reading;making/submitting draft;error saving to disk</exception>
        OfflineFormSubmissionOperation Submit(FormInstanceEntity entity);

        /// <summary>
        /// Submit draft/task.
        /// </summary>
        /// <param name="offlineFormId">offline form id</param>
        /// <returns>operation for uploading</returns>
        /// <exception cref="Exception">Error reading;making/submitting draft;error saving to disk</exception>
        OfflineFormSubmissionOperation Submit(int offlineFormId);

        /// <summary>
        /// Semi-batch submitting forms.
        /// </summary>
        /// <param name="entities">offline forms to submit</param>
        void Submit(List<FormInstanceEntity> entities);

        /// <summary>
        /// Sync Forms and Tasks
        /// </summary>
        /// <returns>Task</returns>
        Task SyncOfflineFormsAndTasks();

        /// <summary>
        /// Update WR with the newest worker resume.
        /// </summary>
        /// <param name="instance">instance to updates for the task</param>
        /// <param name="newWR">new worker resume</param>
        void UpdateOfflineTaskWR(TaskInstanceEntity instance, WorkerResumeDC newWR);

        /// <summary>
        /// Update last synced date for draft
        /// </summary>
        /// <param name="draftId">id of the draft</param>
        /// <param name="timezone">user timezone</param>
        /// <param name="onlineDraftList">draft list with information</param>
        void UpdateSyncDate(int draftId, string timezone, List<DraftDC> onlineDraftList);

        /// <summary>
        /// Upload form instanances, start uploading from highest priority one so it will only take
        /// the last one's time, and uplaod form tasks
        /// </summary>
        void UploadAll();
    }
}
