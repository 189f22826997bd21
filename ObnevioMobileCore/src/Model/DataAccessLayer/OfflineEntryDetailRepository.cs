/*
 * Finds one offline entry detail by entry id and detail key, scanning every stored row; returns
 * the first match or default.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using System.Linq;

namespace Obnevio.Mobile.Core.Model.DataAccessLayer
{
    public class OfflineEntryDetailRepository : EntityRepository<OfflineEntryDetail>
    {
        public OfflineEntryDetail GetEntity(int offlineEntryId, string detailKey)
        {
            return this.GetEntities().FirstOrDefault(entity => entity.OfflineEntryId == offlineEntryId && entity.DetailKey == detailKey);
        }
    }
}
