using Obnevio.Mobile.Core.Resources;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    /// <summary>
    /// The result for the FullLoginDialog.
    /// Username: the user name entered by the user. It could be an empty string when the user canceled the dialog first time or the given credentials are valid.
    /// Password: the password entered by the user. It could be an empty string when the user canceled the dialog first time or the given credentials are valid.
    /// </summary>
    public class FullLoginDialogResult : BaseDialogResult
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }

    /// <summary>
    /// A viewmodel for asking the user to log in the cloud and self-hosted platform.
    /// </summary>
    public class FullLoginDialogViewModel : BaseDialogViewModel<FullLoginDialogResult>
    {
        public string Username 
        {
            get { return _username; }
            set 
            { 
                _username = value; 
                RaisePropertyChanged(() => Username);
                UpdateOkButtonEnabled(); 
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                RaisePropertyChanged(() => Password);
                UpdateOkButtonEnabled(); 
            }
        }

        public string UsernameHint { get { return Strings.UI_USERNAME; } }
        public string PasswordHint { get { return Strings.UI_PASSWORD; } }
        public string Message { get; set; }


        private string _username;
        private string _password;

        private void UpdateOkButtonEnabled()
        {
            // OK needs both fields to hold non-whitespace text; the values are passed on
            // unchanged, without trimming.
            OKEnabled = !string.IsNullOrWhiteSpace(Username) && !string.IsNullOrWhiteSpace(Password);
        }

        protected override void OK()
        {
            Result = new FullLoginDialogResult
            {
                Username = Username,
                Password = Password
            };
            base.OK();
        }
    }
}
