using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.DataLayer;

namespace Obnevio.Mobile.Core.Model.DataAccessLayer
{
    /// <summary>
    /// Repository for an <see cref="EntryEntity"/> class
    /// </summary>
    public class EntryRepository : EntityRepository<EntryEntity>
    {
    }
}
