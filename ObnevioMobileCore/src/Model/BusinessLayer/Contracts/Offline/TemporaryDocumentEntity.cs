using SQLite;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline
{
    /// <summary>
    /// A document made for the time being from an offline file (FileId), at most one per file.
    /// </summary>
    public class TemporaryDocumentEntity : IEntity
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [Indexed]
        public int FileId { get; set; }
    }
}
