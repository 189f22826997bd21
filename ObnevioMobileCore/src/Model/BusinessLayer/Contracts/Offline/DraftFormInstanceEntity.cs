using SQLite;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline
{
    /// <summary>
    /// The instance of a draft taken offline from the server.
    /// </summary>
    public class DraftFormInstanceEntity : FormInstanceEntity
    {
        /// <summary>
        /// A new instance of the offline draft with the given id.
        /// </summary>
        public static new DraftFormInstanceEntity Create(int offlineFormId)
        {
            return Init(new DraftFormInstanceEntity(), offlineFormId);
        }
    }
}
