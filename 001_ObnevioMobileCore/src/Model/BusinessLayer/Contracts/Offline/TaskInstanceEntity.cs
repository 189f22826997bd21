using SQLite;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline
{
    /// <summary>
    /// The instance of a task taken offline (the form of one worker step).
    /// </summary>
    public class TaskInstanceEntity : FormInstanceEntity
    {
        /// <summary>
        /// A new instance of the offline task with the given id.
        /// </summary>
        public static new TaskInstanceEntity Create(int offlineFormId)
        {
            return Init(new TaskInstanceEntity(), offlineFormId);
        }
    }
}
