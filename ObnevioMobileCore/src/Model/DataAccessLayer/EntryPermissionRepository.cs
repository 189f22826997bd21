using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;

namespace Obnevio.Mobile.Core.Model.DataAccessLayer
{
    /// <summary>
    /// Repository for an <see cref="EntryPermissionEntity"/> class
    /// </summary>
    public class EntryPermissionRepository : EntityRepository<EntryPermissionEntity>
    {

    }
}
