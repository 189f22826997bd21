/*
 * Base listing header holding a repository id, a listing id and a Total count, under a caller-set
 * key.
 */
using SQLite;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    public abstract class ListingHeaderEntity : IEntity
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string RespositoryID { get; set; }

        public string ListingID { get; set; }

        public int Total { get; set; }
    }
}
