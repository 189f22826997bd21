/*
 * Repository for ArcGISProfile entities that uses only the inherited EntityRepository operations.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;

namespace Obnevio.Mobile.Core.Model.DataAccessLayer
{
    public class ArcGISProfileRepository : EntityRepository<ArcGISProfile>
    {
    }
}
