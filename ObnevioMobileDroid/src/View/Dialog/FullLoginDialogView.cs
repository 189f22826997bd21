/*
 * Shows a username and password login dialog and manages the soft keyboard. The editor action on
 * the username field moves the keyboard to the password field. On the password field it runs
 * OKCommand when OK is enabled. When the dialog shows, the keyboard is forced up for the username,
 * and it is hidden again on dismissal.
 */
using Android.Content;
using Android.Runtime;
using Android.Views.InputMethods;
using Android.Widget;
using Obnevio.Mobile.Core.ViewModel.Dialog;

namespace Obnevio.Mobile.Droid.View.Dialog
{

    public class FullLoginDialogView : BaseDialogView<FullLoginDialogViewModel, FullLoginDialogResult>
    {
        protected override int DialogResource => Resource.Layout.dialog_fulllogin;

        protected override void OnContentViewSet()
        {
            base.OnContentViewSet();

            _usernameText = DialogContentView.FindViewById<EditText>(Resource.Id.dialog_username);
            _usernameText.EditorAction += OnEditorAction;

            _passwordText = DialogContentView.FindViewById<EditText>(Resource.Id.dialog_password);
            _passwordText.EditorAction += OnEditorAction;
        }

        private EditText _usernameText;
        private EditText _passwordText;

        /// <summary>
        /// The sender tells the two fields apart: the username field moves input to the password
        /// field, and any other field submits.
        /// </summary>
        void OnEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            if (_usernameText == sender)
            {
                // Forces the soft keyboard up for the password field, using the top activity's
                // input method service.
                CurrentContext.GetSystemService("input_method").JavaCast<InputMethodManager>().ShowSoftInput(_passwordText, ShowFlags.Forced);
            }
            else
            {
                if (ViewModel.OKEnabled)
                {
                    ViewModel.OKCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Replaces the base OnShow without calling it. It raises the keyboard for the username,
        /// shows the dialog and sets it to full width with wrapped height.
        /// </summary>
        public override void OnShow(IDialogInterface dialog)
        {
            // 取自於Method IDialogInterfaceOnShowListener“ Called when the dialog has been shown. ”
            CurrentContext.GetSystemService("input_method").JavaCast<InputMethodManager>().ShowSoftInput(_usernameText, ShowFlags.Forced);
            AlertDialogView.Show();
            AlertDialogView.Window.SetLayout(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.WrapContent);
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);
            InputMethodManager inputManager = (InputMethodManager)Android.App.Application.Context.GetSystemService(Context.InputMethodService);
            // Hides the keyboard using the username field's window token, which belongs to the
            // dialog's window.
            inputManager.HideSoftInputFromWindow(_usernameText.WindowToken, HideSoftInputFlags.None);
        }
    }
}
