/*
 * Stores a repository's id and name. The integer key is a hash of the repository id, so each
 * repository maps to one stable row.
 */
using MvvmCross;
using SQLite;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    public class RepositoryEntity : IEntity
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string RepositoryId { get; set; }

        public string RepositoryName { get; set; }

        public RepositoryEntity()
        {
        }

        /// <summary>
        /// Hashes repoId through the device utility to get the primary key.
        /// </summary>
        public RepositoryEntity(string repoId)
        {
            RepositoryId = repoId;
            Id = Mvx.IoCProvider.Resolve<Util.IDeviceUtil>().ProduceHashCode(repoId);
        }
    }
}
