/*
 * Declares the contract for tracking background operations by string token. PrepareTask and
 * PrepareRwsTask accept an async action that is handed an AsyncOpStatusForClient. The status
 * members store and query OperationStatus entries by key, and EndTask, RemoveToken and the cancel
 * members wind them down. The status types and the dialog view model belong to the concrete
 * TaskManager and view-model classes, so any implementation depends on them.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Network;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces
{
    public interface ITaskManager : INotifyPropertyChanged
    {
        List<TaskManager.OperationStatus> Listing { get; }

        int ProcessingNumber { get; }

        event System.EventHandler ProcessingNumberChanged;

        void AddPrepareNum();

        void AddStatus(string key, TaskManager.OperationStatus val);

        void CancelAll();

        void CancelAllTaskCommand(string Token);

        void CloseTaskDialog();

        bool ContainsStatus(string key);

        void EndTask(string token);

        TaskManager.OperationStatus GetStatus(string key);

        /// <summary>
        /// Returns a bare object, which offers callers nothing but its identity, for example
        /// something to lock on.
        /// </summary>
        object GetStatusLock();

        void HideTaskDialog();

        void PrepareTask(string token, System.Func<TaskManager.AsyncOpStatusForClient, Task> action, string filename = "");

        void PrepareRwsTask(string token, TaskManager.MobileEndStatus.RwsTaskType type, System.Func<TaskManager.AsyncOpStatusForClient, Task> action, string filename = "");

        void RemovePrepareNum();

        void RemovePrepareNum(string token);

        void RemoveStatus(string key, bool removestatus = false);

        void RemoveToken(string token);

        void ResumeTaskDialog();

        Dictionary<string, string> token_filename_map { get; }

        void UpdateProgress();

        ViewModel.TaskProcess.DetailProcessViewModel _detailprogressViewModel { get; }
    }
}
