/*
 * Dialog that collects a user name and password. OK rejects either field being empty with an error
 * and keeps the dialog open. Otherwise it builds the result once, passing Remember through only
 * when AllowRemember is set.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Resources;
using MvvmCross;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public class UserNamePasswordDialogResult : BaseDialogResult
    {
        public string Username { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Nullable so that null marks that remembering was not offered.
        /// </summary>
        public bool? Remember { get; set; }
    }

    public class UserNamePasswordDialogViewModel : BaseDialogViewModel<UserNamePasswordDialogResult>
    {
        /// <summary>
        /// Resolved from the IoC container when an instance is constructed, so an IContextManager
        /// must already be registered.
        /// </summary>
        private readonly ServerContext _context = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext;
        public string Message { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool AllowRemember { get; set; }
        public bool Remember { get; set; }
        public string RememberMessage { get; set; }
        public string Hint1 { get; set; } = Strings.UI_TOKEN_USERNAME_FRIENDLYNAME;
        public string Hint2 { get; set; } = Strings.UI_PASSWORD;
        public string EmptyErrorMessage { get; set; } = Strings.MSG_PASSWORD_EMPTY;

        /// <summary>
        /// Control is required as sometimes the dialog is used where we need a reconnect, but aren't switching repositories (ie. reconnecting on a punted event)
        /// </summary>
        public bool ShouldShowSigningIntoString { get; set; }
        public string SigningIntoString
        {
            get { return Strings.UI_YOU_ARE_SIGNING_INTO; }
        }
        public string SigningIntoRepoString
        {
            get
            {
                // Resolves the user settings manager on each read and ends the line with a newline
                // after the attempted repository name.
                return Strings.UI_REPOSITORY + ": " + Mvx.IoCProvider.Resolve<IUserSettingsManager>().AttemptedRepoSwitchName + "\n";
            }
        }

        protected override void OK()
        {
            // A missing user name or a missing password is rejected.
            if (string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(Password))
            {
                ShowError(EmptyErrorMessage, null);
                return;
            }
            // Set the result.
            if (Result == null)
            {
                // Built only while Result is still null; if it was set earlier, the values entered
                // now are not copied into it.
                Result = new UserNamePasswordDialogResult
                {
                    Username = Username,
                    Password = Password,
                    Remember = AllowRemember ? Remember : (bool?)null
                };
            }
            // Reached only once both fields are non-empty.
            base.OK();
        }
    }
}
