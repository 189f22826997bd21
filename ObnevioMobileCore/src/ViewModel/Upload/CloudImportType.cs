/*
 * Cloud import sources: GoogleDrive, OneDrive or OneDriveBusiness.
 */
namespace Obnevio.Mobile.Core.ViewModel.Upload
{
    public enum CloudImportType
    {
        GoogleDrive,
        OneDrive,
        OneDriveBusiness
    }
}
