/*
 * Finds a stored RepositoryEntity by its RepositoryId string.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using System.Linq;

namespace Obnevio.Mobile.Core.Model.DataAccessLayer
{
    public class RepositoryEntityRepository : EntityRepository<RepositoryEntity>
    {
        public RepositoryEntity GetEntity(string repoId)
        {
            // Uses an exact, case-sensitive match over all rows and returns null when there is no
            // match.
            return GetEntities().FirstOrDefault((e) => { return e.RepositoryId == repoId; });
        }   
    }
}
