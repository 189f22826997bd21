namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline
{
    /// <summary>
    /// A row of the local files listing: a file the user downloaded, named and keyed by the id
    /// of its entry.
    /// </summary>
    public class LocalFileEntity : IBaseEntryEntity
    {
        public int Id { get; set; }

        public int EntryID { get; set; }

        public string Name { get; set; }
    }
}
