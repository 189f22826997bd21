/*
 * Upload color mode: None, Gray or BlackWhite.
 */
namespace Obnevio.Mobile.Core.ViewModel.Upload
{
    public enum ColorState
    {
        None,
        Gray,
        BlackWhite
    }
}
