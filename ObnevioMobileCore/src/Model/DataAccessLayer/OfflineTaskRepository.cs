/*
 * Finds an offline task by its forms server URL and worker resume Id.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using System.Linq;

namespace Obnevio.Mobile.Core.Model.DataAccessLayer
{
    public class OfflineTaskRepository : EntityRepository<OfflineTaskEntity>
    {
        public OfflineTaskEntity GetEntity(string formsServerUrl, string resumeId)
        {
            // Scans every row in memory; both strings must match exactly, including case.
            return GetEntities().FirstOrDefault((e) => { return e.FormsServerUrl == formsServerUrl && e.WorkerResumeId == resumeId; });
        }
    }
}
