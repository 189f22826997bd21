using Obnevio.Mobile.Core.Resources;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    /// <summary>
    /// Asks for the password of a protected briefcase while it is imported; Title holds the
    /// briefcase file name. After a wrong password the dialog opens again with _passworderror set,
    /// which shows the error text. The password is read from Password once the dialog closes with
    /// OK, which needs a password.
    /// </summary>
    public class PasswordSettingDialogViewModel : BaseDialogViewModel<BriefCaseResult>
    {
        private string _password;

        /// <summary>
        /// Set when the previous password was rejected.
        /// </summary>
        public bool _passworderror;

        public PasswordSettingDialogViewModel()
        {
            OKEnabled = false;
        }

        public string PasswordHint => Strings.UI_BRIEFCASE_PASSWORD;

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                RaisePropertyChanged(() => Password);
                OKEnabled = !string.IsNullOrEmpty(value);
            }
        }

        public bool ShowPasswordError => _passworderror;

        public string PasswordErrorText => Strings.UI_BRIEFCASE_PASSWORD_ERROR;

        protected override void OK()
        {
            if (string.IsNullOrEmpty(Password))
            {
                return;
            }
            base.OK();
        }
    }
}
