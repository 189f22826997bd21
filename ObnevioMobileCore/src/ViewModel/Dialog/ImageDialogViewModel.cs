/*
 * Dialog view model holding two string contents, WebContent and Base64Content, with no logic.
 */
namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public class ImageDialogViewModel : BaseDialogViewModel<BaseDialogResult>
    {
        public string WebContent { get; set; }
        public string Base64Content { get; set; }
    }
}
