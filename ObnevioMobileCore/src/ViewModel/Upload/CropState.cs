/*
 * Upload crop mode: None, Set or Manual.
 */
namespace Obnevio.Mobile.Core.ViewModel.Upload
{
    public enum CropState
    {
        None,
        Set,
        Manual
    }
}
