/*
 * Pairs the sticky-note view model and result types with BaseDialogView and gives its layout
 * resource id.
 */
using Obnevio.Mobile.Core.ViewModel.Dialog;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    public class CreateStickyNoteDialogView : BaseDialogView<CreateStickyNoteDialogViewModel, CreateStickyNoteDialogResult>
    {
        protected override int DialogResource => Resource.Layout.dialog_create_sticky_note;
    }
}
