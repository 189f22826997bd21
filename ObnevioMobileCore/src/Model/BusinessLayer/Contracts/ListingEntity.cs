/*
 * Base row for listing items: each item belongs to a header by HeaderID and sits on page PageNum.
 */
using SQLite;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    public abstract class ListingEntity : IEntity
    {
        [PrimaryKey]
        public int Id { get; set; }

        public int HeaderID { get; set; }

        public int PageNum { get; set; }
    }
}
