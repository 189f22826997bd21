/*
 * Finds an offline draft form by its forms server URL and draft Id.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using System.Linq;

namespace Obnevio.Mobile.Core.Model.DataAccessLayer
{
    public class OfflineDraftFormRepository : EntityRepository<OfflineDraftFormEntity>
    {
        public OfflineDraftFormEntity GetEntity(string formsServerUrl, int draftId)
        {
            // Scans every row in memory; the URL match is exact and case-sensitive.
            return GetEntities().FirstOrDefault((e) => { return e.FormsServerUrl == formsServerUrl && e.DraftId == draftId; });
        }
    }
}
