/*
 * Import-options dialog that only names its layout; everything else comes from BaseDialogView with
 * its view model and result types.
 */
using Obnevio.Mobile.Core.ViewModel.Dialog;

namespace Obnevio.Mobile.Droid.View.Dialog
{

    public class EdocImportOptionsDialogView : BaseDialogView<EdocImportOptionsDialogViewModel, EdocImportOptionsDialogResult>
    {

        protected override int DialogResource => Resource.Layout.MvxDialogEdocImportOptions;
    }

}
