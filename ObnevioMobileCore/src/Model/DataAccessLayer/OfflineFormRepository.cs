/*
 * Finds an offline form by its forms server URL and business process Id.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using System.Linq;

namespace Obnevio.Mobile.Core.Model.DataAccessLayer
{
    public class OfflineFormRepository : EntityRepository<OfflineFormEntity>
    {
        public OfflineFormEntity GetEntity(string formsServerUrl, int bpId)
        {
            // Loads every row and compares in memory; the URL comparison here is case-sensitive.
            return GetEntities().FirstOrDefault((e) => { return e.FormsServerUrl == formsServerUrl && e.BusinessProcessId == bpId; });
        }
    }
}
