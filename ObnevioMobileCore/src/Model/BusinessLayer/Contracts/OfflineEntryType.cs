namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    /// <summary>
    /// Whether an entry kept offline is a folder or a document.
    /// </summary>
    public enum OfflineEntryType
    {
        Folder,
        Document
    }
}
