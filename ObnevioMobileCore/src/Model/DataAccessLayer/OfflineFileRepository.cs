using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Model.DataAccessLayer
{
    /// <summary>
    /// Offline file rows are grouped under a ParentId.
    /// </summary>
    public class OfflineFileRepository : EntityRepository<FileEntity>
    {
        /// <summary>
        /// Gets the downloaded files from offline database. 
        /// Returns downloaded file objects under given parentId, or null if none exist
        /// </summary>
        /// <param name="parentId">The parent id of the files to be retrieved</param>
        /// <returns></returns>

        public List<FileEntity> GetFiles(int parentId)
        {
            // Returns an empty list, not null, when no file has this ParentId.
            EnsureTableCreated<FileEntity>();
            return Query("SELECT * FROM FileEntity WHERE ParentId = ?", parentId);
        }

        public int DeleteFiles(int parentId)
        {
            EnsureTableCreated();
            // Removes every file row under parentId and returns the number deleted.
            return Execute("DELETE FROM FileEntity WHERE ParentId = ?", parentId);
        }
    }
}
