/*
 * Password-change dialog view that only names its layout resource; everything else comes from the
 * generic base dialog.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.ViewModel.Dialog;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    public class ChangePasswordDialogView : BaseDialogView<ChangePasswordDialogViewModel, ChangePasswordDialogResult>
    {
        protected override int DialogResource => Resource.Layout.chang_password_dialog_view;
    }
}
