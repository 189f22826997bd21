namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline
{
    /// <summary>
    /// Attributes of a file kept for offline use; the values match the file system's.
    /// </summary>
    [System.Flags]
    public enum FileAttributes
    {
        None = 0,
        Directory = 16
    }
}
