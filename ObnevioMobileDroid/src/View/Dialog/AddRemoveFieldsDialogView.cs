/*
 * Pairs the add/remove-fields view model and result types with BaseDialogView and gives its layout
 * resource id.
 */
using Android.App;
using Obnevio.Mobile.Core.ViewModel.Dialog;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    public class AddRemoveFieldsDialogView : BaseDialogView<AddRemoveFieldsDialogViewModel, AddRemoveFieldsDialogResult>
    {
        protected override int DialogResource => Resource.Layout.dialog_add_remove_fields;
    }
}
