/*
 * Finds a stored form server by URL, ignoring case.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using System.Linq;

namespace Obnevio.Mobile.Core.Model.DataAccessLayer
{
    public class FormServerRepository : EntityRepository<FormServerEntity>
    {
        public FormServerEntity GetEntity(string url)
        {
            // Loads every row, then lower-cases both sides before comparing them.
            return GetEntities().FirstOrDefault((entity) => { return entity.FormServerUrl.ToLower() == url.ToLower(); });
        }
    }
}
