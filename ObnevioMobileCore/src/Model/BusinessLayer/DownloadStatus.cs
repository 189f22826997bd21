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
        /// <summary>
        /// The same state as Successful: the listings set Successful when a row's details have
        /// arrived, the form rows are drawn once it is Downloaded.
        /// </summary>
        Downloaded = Successful
    }
}
