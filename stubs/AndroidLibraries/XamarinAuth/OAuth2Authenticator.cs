// Stands in for Xamarin.Auth's OAuth2Authenticator, Account and the authenticator event arguments.
// Plain stand-in: there is no web authenticator activity on this host, so GetUI hands back an intent
// that opens nothing and reports at once, through Error, that sign-in is not available.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Xamarin.Auth
{
    /// <summary>A signed-in account: its user name and the properties the server returned.</summary>
    public class Account
    {
        public Account (string username, IDictionary<string, string> properties)
        {
            Username = username;
            Properties = properties == null ? new Dictionary<string, string> () : new Dictionary<string, string> (properties);
        }

        public string Username { get; }

        public Dictionary<string, string> Properties { get; }
    }

    public class AuthenticatorCompletedEventArgs : EventArgs
    {
        public AuthenticatorCompletedEventArgs (Account account)
        {
            Account = account;
        }

        public Account Account { get; }

        public bool IsAuthenticated => Account != null;
    }

    public class AuthenticatorErrorEventArgs : EventArgs
    {
        public AuthenticatorErrorEventArgs (string message)
        {
            Message = message;
        }

        public AuthenticatorErrorEventArgs (Exception exception)
        {
            Exception = exception;
            Message = exception?.Message;
        }

        public string Message { get; }

        public Exception Exception { get; }
    }

    /// <summary>Signs in through an OAuth 2.0 authorize page; not available here.</summary>
    public class OAuth2Authenticator
    {
        public OAuth2Authenticator (string clientId, string scope, Uri authorizeUrl, Uri redirectUrl)
        {
            ClientId = clientId ?? throw new ArgumentNullException (nameof (clientId));
            Scope = scope ?? "";
            AuthorizeUrl = authorizeUrl ?? throw new ArgumentNullException (nameof (authorizeUrl));
            RedirectUrl = redirectUrl ?? throw new ArgumentNullException (nameof (redirectUrl));
        }

        public string ClientId { get; }

        public string Scope { get; }

        public Uri AuthorizeUrl { get; }

        public Uri RedirectUrl { get; }

        public bool ShowErrors { get; set; } = true;

        public bool AllowCancel { get; set; } = true;

        public event EventHandler<AuthenticatorCompletedEventArgs> Completed;

        public event EventHandler<AuthenticatorErrorEventArgs> Error;

        /// <summary>The sign-in page is not available: reports the error and hands back an intent that opens nothing.</summary>
        public Intent GetUI (Context context)
        {
            OnError (new NotSupportedException ("OAuth sign-in is not available."));
            return new Intent ();
        }

        /// <summary>Ends the sign-in as cancelled: Completed is raised without an account.</summary>
        public void OnCancelled ()
        {
            Completed?.Invoke (this, new AuthenticatorCompletedEventArgs (null));
        }

        protected void OnError (Exception exception)
        {
            Error?.Invoke (this, new AuthenticatorErrorEventArgs (exception));
        }
    }
}
