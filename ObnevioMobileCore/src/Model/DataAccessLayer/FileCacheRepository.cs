/*
 * Finds the cached file header that belongs to one entry.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using System.Linq;

namespace Obnevio.Mobile.Core.Model.DataAccessLayer
{
    public class FileCacheRepository : EntityRepository<FileCacheHeader>
    {
        public FileCacheHeader GetFileCacheHeader(int entryId)
        {
            // Returns the first matching row, or null when entryId has no header.
            return Query("SELECT * FROM FileCacheHeader WHERE EntryId = ?", entryId).FirstOrDefault();
        }
    }
}
