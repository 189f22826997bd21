/*
 * Shared files tabs: AllFiles, Active, Inactive or Current.
 */
namespace Obnevio.Mobile.Core.ViewModel.Listing
{
    public enum SharedFilesTabType
    {
        AllFiles,
        Active,
        Inactive,
        Current
    }
}
