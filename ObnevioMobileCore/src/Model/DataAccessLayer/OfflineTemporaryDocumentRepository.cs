/*
 * Reads and deletes a file's temporary document with parameterized SQL, creating the table first
 * so a fresh database doesn't fail the query.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using MvvmCross;
using MvvmCross.Plugin.File;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Mobile.Core.Model.DataAccessLayer
{
    public class OfflineTemporaryDocumentRepository : EntityRepository<TemporaryDocumentEntity>
    {
        public TemporaryDocumentEntity GetTemporaryDocument(int fileId)
        {
            this.EnsureTableCreated();
            List<TemporaryDocumentEntity> result = this.Query<TemporaryDocumentEntity>("SELECT * FROM TemporaryDocumentEntity WHERE FileId = ?", fileId);
            // Guards a null list before FirstOrDefault; no matching row gives default, and several
            // rows for one file id give whichever the query returns first, since there is no ORDER
            // BY.
            if (result == null)
                return null;
            return result.FirstOrDefault();
        }


        public int DeleteDocument(int fileId)
        {
            this.EnsureTableCreated();
            return this.Execute("DELETE FROM TemporaryDocumentEntity WHERE FileId = ?", fileId);
        }
    }
}
