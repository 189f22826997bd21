/*
 * Stores one user's permission string for an entry in a repository, under an Id the caller
 * assigns.
 */
using SQLite;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    public class EntryPermissionEntity : IEntity
    {
        [PrimaryKey]
        public int Id { get; set; }

        public int EntryID { get; set; }

        public string RepositoryID { get; set; }

        public string UserID { get; set; }

        public string PermissionsString { get; set; }
    }
}
