/*
 * Stores a name under a caller-assigned integer key.
 */
using SQLite;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    public class LibraryEntity : IEntity
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
