namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline
{
    /// <summary>
    /// What a file kept for offline use holds.
    /// </summary>
    public enum FileType
    {
        None,
        Image,
        Document,
        BriefCase,
        Folder
    }
}
