/*
 * Reads and deletes offline DocumentEntity rows by their FileId column rather than by the entity's
 * own Id.
 */
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;

namespace Obnevio.Mobile.Core.Model.DataAccessLayer
{
    /// <summary>
    /// Repository for <see cref="DocumentEntity"/> class
    /// </summary>
    public class OfflineDocumentRepository : EntityRepository<DocumentEntity>
    {
        public DocumentEntity GetDocument(int fileId)
        {
            EnsureTableCreated();
            var results = Query("SELECT * FROM DocumentEntity WHERE FileId = ?", fileId);
            // A null result list returns null, and an empty list also returns null through
            // FirstOrDefault.
            if (results == null)
                return null;
            return results.FirstOrDefault();
        }

        public int DeleteDocument(int fileId)
        {
            EnsureTableCreated();
            // Returns the number of rows removed, or 0 if no row has this FileId.
            return Execute("DELETE FROM DocumentEntity WHERE FileId = ?", fileId);
        }
    }
}
