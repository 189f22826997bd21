/*
 * Shows the save-search dialog and keeps its two radio buttons, new search and overwrite, in step
 * with the view model's IsOverwrite flag. OnCreateDialog finds both buttons, subscribes to
 * PropertyChanged and checks the button that matches the current flag. Each later change of
 * IsOverwrite checks the matching button again, and the subscription is dropped in OnDestroy. The
 * soft keyboard is hidden whenever the dialog pauses.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using System.ComponentModel;
using AlertDialog = Android.App.AlertDialog;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    public class SaveSearchDialogView : BaseDialogView<SaveSearchDialogViewModel, SaveSearchDialogResult>
    {
        protected override int DialogResource => Resource.Layout.dialog_save_search;

        private RadioButton _newSearchRadioButton;

        private RadioButton _overwriteRadioButton;

        public override Android.App.Dialog OnCreateDialog(Bundle savedState)
        {
            var cachedDialog = base.OnCreateDialog(savedState);

            _newSearchRadioButton = DialogContentView.FindViewById<RadioButton>(Resource.Id.radioButton_newSearch);
            _overwriteRadioButton = DialogContentView.FindViewById<RadioButton>(Resource.Id.radioButton_overwrite);

            // Subscribed after both buttons are found, because the handler uses them.
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;

            // Initial state: true checks the overwrite button and false checks the new-search
            // button.
            if (ViewModel.IsOverwrite)
            {
                _overwriteRadioButton.Checked = true;
            }
            else
            {
                _newSearchRadioButton.Checked = true;
            }

            return cachedDialog;
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property names are ignored.
            if (e.PropertyName == nameof(ViewModel.IsOverwrite))
            {
                if (ViewModel.IsOverwrite)
                {
                    _overwriteRadioButton.Checked = true;
                }
                else
                {
                    _newSearchRadioButton.Checked = true;
                }
            }
        }

        /// <summary>
        /// Uses the content view's window token to close any keyboard that is still open when the
        /// dialog pauses.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();
            var imm = (InputMethodManager)Context.GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(DialogContentView.WindowToken, HideSoftInputFlags.None);
        }

        /// <summary>
        /// Unsubscribes before the base teardown; the null check covers a view model that was never
        /// set.
        /// </summary>
        public override void OnDestroy()
        {
            if (ViewModel != null)
            {
                ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }
            base.OnDestroy();
        }
    }
}
