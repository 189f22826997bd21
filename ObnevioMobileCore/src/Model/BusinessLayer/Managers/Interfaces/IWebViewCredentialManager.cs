using System;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Setting;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces
{
    /// <summary>
    /// Follows a sign-in that runs in the embedded web view (cloud or directory server): scripts
    /// injected into each page report which page is shown and what the user typed, so the app can
    /// keep the credentials for the profile and fill them in again later.
    /// </summary>
    public interface IWebViewCredentialManager
    {
        /// <summary>
        /// Script run first on every finished page: reports which sign-in page it is.
        /// </summary>
        string InitializeJavascript { get; }

        /// <summary>
        /// Script run on every finished page: reports the credentials when the form is sent.
        /// </summary>
        string ExtractCredentialJavascript { get; }

        /// <summary>
        /// Runs a script in the web view; set by the view that shows it.
        /// </summary>
        Action<string> EvaluateJavascriptAction { get; set; }

        WebviewCredentialManager.LoginPage CurrentPage { get; }

        /// <summary>
        /// "ADFS", "Azure" or "LFDS" when known.
        /// </summary>
        string CurrentProvider { get; }

        string CloudUserName { get; }

        string CloudPassword { get; }

        string Organization { get; }

        /// <summary>
        /// Takes a report sent by the injected scripts (JSON).
        /// </summary>
        void Notified(string notify);

        /// <summary>
        /// Whether the page at url asks for credentials that could be filled in.
        /// </summary>
        bool ShouldPromptAutofill(string url);

        string GetFillCredentialJavascript(LoginProfile profile);

        void RunWebviewAutoFill(LoginProfile profile);

        void ClearCredential();
    }
}
