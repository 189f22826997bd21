/*
 * Edit-password dialog whose only code hooks the layout's clear button up to empty the view
 * model's password.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.ViewModel.Dialog;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    using Dialog = Android.App.Dialog;
    public class PasswordSettingDialogView : BaseDialogView<PasswordSettingDialogViewModel, BriefCaseResult>
    {
        protected override int DialogResource => Resource.Layout.DialogEditPassword;

        public override Dialog OnCreateDialog(Android.OS.Bundle savedState)
        {
            var dialog = base.OnCreateDialog(savedState);
            // DialogContentView is filled by base.OnCreateDialog, so this lookup must come after
            // it.
            var clearButton = DialogContentView.FindViewById <ImageButton>(Resource.Id.clearBtn);

            // Clearing goes through the view model so the bound field and any validation stay in
            // step.
            clearButton.Click += (sender, args) =>
            {
                // Sets an empty string rather than null.
                this.ViewModel.Password = "";
            };

            return dialog;
        }
    }
}
