/*
 * Collects the old and new passwords for a password change. OK is enabled from the current field
 * values rather than from a stored flag, and each field setter re-announces OKEnabled so the
 * button updates as the user types. OK copies the old and new passwords into a fresh result.
 */
using Obnevio.Mobile.Core.Resources;
using MvvmCross.Commands;
using MvvmCross;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public class ChangePasswordDialogResult : BaseDialogResult
    {
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
    }

    public class ChangePasswordDialogViewModel : BaseDialogViewModel<ChangePasswordDialogResult>
    {
        public ChangePasswordDialogViewModel()
        {
            Title = Strings.UI_CHANGE_PASSWORD;
        }

        public string Message => Strings.UI_CHANGE_PASSWORD_MESSAGE;
        public string OldPassword
        {
            get
            {
                return _oldPassword;
            }

            set
            {
                _oldPassword = value;
                // Notifies OKEnabled rather than OldPassword, so the button state is re-evaluated
                // after every edit.
                RaisePropertyChanged(() => OKEnabled);
            }
        }
        public string OldPasswordHint => Strings.UI_OLD_PASSWORD;
        public string NewPassword
        {
            get
            {
                return _newPassword;
            }

            set
            {
                _newPassword = value;
                RaisePropertyChanged(() => OKEnabled);
            }
        }
        public string NewPasswordHint => Strings.UI_NEW_PASSWORD;
        public string ConfirmPassword
        {
            get
            {
                return _confirmPassword;
            }

            set
            {
                _confirmPassword = value;
                RaisePropertyChanged(() => OKEnabled);
            }
        }

        public string ConfirmPasswordHint => Strings.UI_CONFIRM_PASSWORD;

        #region Change Password

        private string _oldPassword;
        private string _newPassword;
        private string _confirmPassword;

        /// <summary>
        /// Only the getter is overridden; the inherited setter still stores a flag that this getter
        /// ignores. Example: old "a", new "b", confirm "b" enables OK, while a new password of "a"
        /// (same as the old one) or a confirm of "c" does not.
        /// </summary>
        public override bool OKEnabled
        {
            get
            {
                // Two unset new and confirm values are equal, so an empty new password is
                // rejected explicitly.
                return !string.IsNullOrEmpty(NewPassword) && OldPassword!=NewPassword && NewPassword == ConfirmPassword;
            }
        }


        protected override void OK()
        {
            // ConfirmPassword is not carried into the result; OKEnabled already required it to
            // match NewPassword.
            Result = new ChangePasswordDialogResult
            {
                NewPassword = NewPassword,
                OldPassword = OldPassword
            };
            base.OK();
        }
        #endregion


    }
}
