/*
 * Deletes AppLog rows for a list of Ids in a single statement, after making sure the table exists.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Model.DataAccessLayer
{
    public class AppLogRepository : EntityRepository<AppLog>
    {
        public int DeleteLogs(List<int> logIds)
        {
            EnsureTableCreated();
            // The Ids [3, 7] produce "IN (3,7)".
            var joinedIds = string.Join(",", logIds);
            var query = string.Format("DELETE FROM AppLog WHERE Id IN ({0})", joinedIds);
            return Execute(query);
        }
    }
}
