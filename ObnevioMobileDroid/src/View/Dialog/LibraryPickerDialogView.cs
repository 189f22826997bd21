/*
 * A dialog view for LibraryPickerDialogViewModel that supplies only its layout resource.
 */
using Obnevio.Mobile.Core.ViewModel.Dialog;

namespace Obnevio.Mobile.Droid.View.Dialog
{

    public class LibraryPickerDialogView : BaseDialogView<LibraryPickerDialogViewModel, LibraryPickerDialogResult>
    {
        protected override int DialogResource => Resource.Layout.dialog_library_picker;
    }
}
