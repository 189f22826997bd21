/*
 * Finds the preconfigured search for a repository and search type by scanning all stored rows with
 * exact, case-sensitive matches; returns the first match, or default.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Search;
using MvvmCross.Plugin.File;
using System.Linq;

namespace Obnevio.Mobile.Core.Model.DataAccessLayer
{
    public class PreConfiguredSearchRepository : EntityRepository<PreconfiguredSearchEntity>
    {
        public PreconfiguredSearchEntity GetEntity(string repo, string searchType)
        {
            return GetEntities().FirstOrDefault(e => e.Repository == repo && e.SearchType == searchType);
        }
    }
}
