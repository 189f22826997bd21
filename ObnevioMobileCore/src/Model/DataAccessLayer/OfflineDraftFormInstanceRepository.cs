/*
 * Repository for DraftFormInstanceEntity that uses only the inherited EntityRepository operations.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;

namespace Obnevio.Mobile.Core.Model.DataAccessLayer
{
    public class OfflineDraftFormInstanceRepository : EntityRepository<DraftFormInstanceEntity>
    {
    }
}
