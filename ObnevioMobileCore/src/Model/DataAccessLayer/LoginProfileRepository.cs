/*
 * Finds the stored login profile for a server host and repository pair.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using System.Linq;

namespace Obnevio.Mobile.Core.Model.DataAccessLayer
{
    public class LoginProfileRepository : EntityRepository<LoginProfile>
    {
        public LoginProfile GetEntity(string hostname, string repo)
        {
            return GetEntities().FirstOrDefault((p) =>
            {
                // Both fields are compared case-insensitively through ToLower; the first matching
                // profile is returned, or null if none matches.
                return p.ServerHost.ToLower() == hostname.ToLower() && p.Repository.ToLower() == repo.ToLower();
            });
        }
    }
}
