/*
 * Finds a lookup table header by forms server and external database id through a full scan; the
 * server match is exact, and no match yields default.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using System.Linq;

namespace Obnevio.Mobile.Core.Model.DataAccessLayer
{
    public class OfflineLookupTableHeaderRepository : EntityRepository<OfflineLookupTableHeader>
    {
        public OfflineLookupTableHeader Get(string formsServer, int externalDatabaseId)
        {
            return this.GetEntities().FirstOrDefault(entity => entity.FormsServer == formsServer && entity.ExternalDatabaseId == externalDatabaseId);
        }
    }
}
