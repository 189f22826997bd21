using System.Windows.Input;
using Obnevio.Mobile.Core.Resources;
using MvvmCross.Commands;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    /// <summary>
    /// Asks for the password of a protected PDF that is being imported. The message from the
    /// failed attempt is shown above the password box. OK with a password sets it; "continue
    /// without password" closes with SetPassword false, so the import goes on without reading the
    /// PDF.
    /// </summary>
    public class PdfPasswordDialogViewModel : BaseDialogViewModel<PdfPasswordDialogResult>
    {
        private string _password;

        public PdfPasswordDialogViewModel(string message)
        {
            Title = Strings.UI_PASSWORD;
            Message = message;
            OKEnabled = false;
        }

        public string Message { get; }

        public string Prompt => Strings.UI_ENTER_PDF_PASSWORD_PROMPT;

        public string PasswordHint => Strings.UI_PASSWORD;

        public string ContinueWithoutPasswordText => Strings.UI_CONTINUE_WITHOUT_PDF_PASSWORD;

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

        /// <summary>
        /// Closes without a password.
        /// </summary>
        public ICommand ContinueWithoutPasswordCommand => new MvxCommand(() =>
        {
            Result = new PdfPasswordDialogResult { SetPassword = false, Password = string.Empty };
            base.OK();
        });

        protected override void OK()
        {
            if (string.IsNullOrEmpty(Password))
            {
                return;
            }
            Result = new PdfPasswordDialogResult { SetPassword = true, Password = Password };
            base.OK();
        }
    }
}
