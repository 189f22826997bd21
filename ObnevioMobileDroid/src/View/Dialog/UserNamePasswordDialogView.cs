/*
 * Username-and-password prompt driven from the keyboard. OnContentViewSet finds both fields, masks
 * the password and sends both fields' editor actions to one handler: Next on the username field
 * moves focus to the password field, and Done on the password field runs OKCommand only while
 * OKEnabled is true. OnShow asks for the keyboard for the username field and stretches the dialog
 * to full width, and OnDismiss hides the keyboard again.
 */
using Android.Content;
using Android.Content.Res;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Obnevio.Mobile.Core.ViewModel.Dialog;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    public class UserNamePasswordDialogView : BaseDialogView<UserNamePasswordDialogViewModel, UserNamePasswordDialogResult>
    {
        protected override int DialogResource => Resource.Layout.dialog_user_name_password;

        private EditText _usernameEditText;

        private EditText _passwordEditText;

        protected override void OnContentViewSet()
        {
            base.OnContentViewSet();

            _usernameEditText = DialogContentView.FindViewById<EditText>(Resource.Id.userNamePassword_editText1);
            _usernameEditText.EditorAction += OnEditorAction;
            _passwordEditText = DialogContentView.FindViewById<EditText>(Resource.Id.userNamePassword_editText2);
            // ClassText with the password variation masks the typed characters.
            _passwordEditText.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
            _passwordEditText.EditorAction += OnEditorAction;
        }

        private void OnEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            // Any other pairing of field and action, or Done while OKEnabled is false, does
            // nothing.
            if (sender == _usernameEditText && e.ActionId == ImeAction.Next)
            {
                _passwordEditText.RequestFocus();
            }
            else if (sender == _passwordEditText && e.ActionId == ImeAction.Done && ViewModel.OKEnabled)
            {
                // Runs the same command as the dialog's OK path, but only after the OKEnabled
                // check above.
                ViewModel.OKCommand.Execute(null);
            }
        }

        public override void OnShow(IDialogInterface dialog)
        {
            var imm = (InputMethodManager)CurrentContext.GetSystemService(Context.InputMethodService);
            // Requests the soft keyboard for the username field with the Implicit flag.
            imm.ShowSoftInput(_usernameEditText, ShowFlags.Implicit);
            base.AlertDialogView.Show();
            // Set after Show: full width and height that fits the content.
            base.AlertDialogView.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);
            var imm = (InputMethodManager)Android.App.Application.Context.GetSystemService(Context.InputMethodService);
            // The username field's window token is the dialog's window, so this hides the keyboard
            // whichever field had focus.
            imm.HideSoftInputFromWindow(_usernameEditText.WindowToken, HideSoftInputFlags.None);
        }
    }
}
