/*
 * Text input dialog whose keyboard type follows the view model's TextboxType. Its OK and Cancel
 * buttons are routed through this class, so each runs its view model command only when that
 * command is enabled. The keyboard is shown when the dialog appears and hidden before either
 * button acts.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using Obnevio.Mobile.Core.ViewModel.Dialog;

namespace Obnevio.Mobile.Droid.View.Dialog {

    public class TextboxDialogView : BaseDialogView<TextboxDialogViewModel, TextboxDialogResult>, Android.Views.View.IOnClickListener {

        private EditText _editText;

        private Button _cancelButton;
        private Button _okButton;

        protected override int DialogResource => Resource.Layout.MvxDialogTextbox;

        protected override void OnContentViewSet() {
            base.OnContentViewSet();

            _editText = DialogContentView.FindViewById<EditText>(Resource.Id.dialog_edit_text);

            _editText.EditorAction += OnEditorAction;

            // Email, Number, Password and Url replace the input type outright. Any other type
            // keeps the layout's input type and adds sentence capitalisation; for example,
            // ClassText becomes ClassText | TextFlagCapSentences.
            switch (ViewModel.Type) {
                case TextboxType.Email:
                _editText.InputType = InputTypes.TextVariationEmailAddress | InputTypes.ClassText;
                break;
                case TextboxType.Number:
                _editText.InputType = InputTypes.ClassNumber;
                break;
                case TextboxType.Password:
                _editText.InputType = InputTypes.TextVariationPassword | InputTypes.ClassText;
                break;
                case TextboxType.Url:
                _editText.InputType = InputTypes.TextVariationUri | InputTypes.ClassText;
                break;
                default:
                _editText.InputType = _editText.InputType | InputTypes.TextFlagCapSentences;
                break;
            }
        }

        /// <summary>
        /// Any editor action, not only Done, triggers OK when OK is enabled.
        /// </summary>
        private void OnEditorAction(object sender, TextView.EditorActionEventArgs e) {
            if (ViewModel.OKEnabled) {
                ViewModel.OKCommand.Execute(null);
            }
        }

        public override void OnShow(IDialogInterface dialog) {
            base.OnShow(dialog);

            // Setting the button listeners after the base show sends clicks to OnClick instead of
            // the alert dialog's own handler, which would otherwise dismiss the dialog. Closing is
            // therefore left to the view model commands.
            _cancelButton = AlertDialogView.GetButton((int) DialogButtonType.Negative);
            _cancelButton.SetOnClickListener(this);
            _okButton = AlertDialogView.GetButton((int) DialogButtonType.Positive);
            _okButton.SetOnClickListener(this);

            var imm = (InputMethodManager) CurrentContext.GetSystemService(Context.InputMethodService);
            imm.ShowSoftInput(_editText, ShowFlags.Implicit);

            AlertDialogView.Show();
            // The window takes the full width, and its height wraps the content.
            AlertDialogView.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
        }

        public void OnClick(Android.Views.View v) {
            var imm = (InputMethodManager) Application.Context.GetSystemService(Context.InputMethodService);
            // The keyboard is hidden for either button, even when the command is disabled and
            // nothing else happens.
            imm.HideSoftInputFromWindow(_editText.WindowToken, HideSoftInputFlags.None);

            if (v == _cancelButton) {
                if (ViewModel.CancelEnabled) {
                    ViewModel.CancelCommand.Execute(null);
                }
            } else if (v == _okButton) {
                if (ViewModel.OKEnabled) {
                    ViewModel.OKCommand.Execute(null);
                }
            }
        }
    }

}
