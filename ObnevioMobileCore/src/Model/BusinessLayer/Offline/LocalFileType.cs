/*
 * Two implicit values, OfflineFile 0 and Offline 1, make OfflineFile the default.
 */
namespace Obnevio.Mobile.Core.Model.BusinessLayer.Offline
{
    public enum LocalFileType
    {
        OfflineFile,
        Offline,
    }
}
