#region

using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;
using System;

#endregion

namespace Obnevio.Mobile.Core.Operation.OfflineOperation
{
    /// <summary>
    /// Syncs all offline forms and tasks.
    /// </summary>
    [ConcurrentOperation.BuildOwnQueue(1)]
    public class OfflineSaveAllFormsOperation : ConcurrentOperation
    {
        #region Factory Methods

        /// <summary>
        /// Starts syncing offline forms and tasks.
        /// </summary>
        public static OfflineSaveAllFormsOperation SaveAll()
        {
            OfflineSaveAllFormsOperation operation = new OfflineSaveAllFormsOperation();
            operation.AddToDefaultQueue();
            return operation;
        }

        #endregion Factory Methods

        /// <summary>
        /// Because this is async void, IsDone is set only after the sync completes. An exception
        /// from the sync never reaches the queue, and IsDone is set regardless.
        /// </summary>
        protected override async void Start()
        {
            try
            {
                await Mvx.IoCProvider.Resolve<IOfflineFormManager>().SyncOfflineFormsAndTasks();
            }
            catch (Exception)
            {
                // The sync is retried on the next run; the queue must not stay blocked.
            }
            finally
            {
                IsDone = true;
            }
        }
    }
}
