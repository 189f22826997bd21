/*
 * Loads and removes a file's page images with parameterized SQL against the ImageEntity table.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using MvvmCross;
using MvvmCross.Plugin.File;
using SQLite.Net;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Model.DataAccessLayer
{
    public class OfflineImageRepository : EntityRepository<ImageEntity>
    {
        public List<ImageEntity> GetImages(int fileId)
        {
            // Creating the table first lets these calls run on a fresh database; rows come back
            // sorted by PageNumber, and DeleteImages returns the count Execute reports.
            this.EnsureTableCreated();
            return Query<ImageEntity>("SELECT * FROM ImageEntity WHERE FileId = ? ORDER BY PageNumber", fileId);
        }

        public int DeleteImages(int fileId)
        {
            this.EnsureTableCreated();
            return this.Execute("DELETE FROM ImageEntity WHERE FileId = ?", fileId);
        }
    }
}
