namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    /// <summary>
    /// What every entry entity shown in an entry listing has: its row key, the repository entry id
    /// and a name.
    /// </summary>
    public interface IBaseEntryEntity : IEntity
    {
        /// <summary>
        /// Id of the entry in the repository; listings key their selection by it.
        /// </summary>
        int EntryID { get; set; }

        string Name { get; set; }
    }
}
