namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// State of a row whose details are downloaded in the background.
    /// </summary>
    public enum DownloadStatus
    {
        Pending,
        Running,
        Successful,
        Failed,
        Downloaded
    }
}
