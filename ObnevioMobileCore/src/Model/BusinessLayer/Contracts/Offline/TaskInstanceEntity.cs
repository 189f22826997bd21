using SQLite;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline
{
    /// <summary>
    /// The instance of a task taken offline (the form of one worker step).
    /// </summary>
    public class TaskInstanceEntity : FormInstanceEntity
    {
        /// <summary>
        /// The offline task (with its worker resume) this is the instance of.
        /// </summary>
        [Ignore]
        public new OfflineTaskEntity OfflineForm
        {
            get { return base.OfflineForm as OfflineTaskEntity; }
            set { base.OfflineForm = value; }
        }

        /// <summary>
        /// A new instance of the offline task with the given id.
        /// </summary>
        public static new TaskInstanceEntity Create(int offlineFormId)
        {
            return Init(new TaskInstanceEntity(), offlineFormId);
        }
    }
}
