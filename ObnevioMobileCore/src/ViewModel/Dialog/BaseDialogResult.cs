/*
 * Base class for dialog results, carrying whether the user canceled.
 */
namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public class BaseDialogResult
    {
        public bool IsCanceled { get; set; }
    }
}
