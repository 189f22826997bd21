/*
 * Finds one offline entry by repository id and entry id, scanning every stored row; returns the
 * first match or default.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using System.Linq;

namespace Obnevio.Mobile.Core.Model.DataAccessLayer
{
    public class OfflineEntryRepository : EntityRepository<OfflineEntry>
    {
        public OfflineEntry GetEntity(string repoId, int docId)
        {
            return this.GetEntities().FirstOrDefault(entity => entity.RepositoryId == repoId && entity.EntryId == docId);
        }
    }
}
