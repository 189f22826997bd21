using System;
using Obnevio.Mobile.Core.ViewModel.Dialog;

namespace Obnevio.Mobile.Core.Model
{
    /// <summary>
    /// Shows an error to the user (on the main thread) and logs it; callback gets the user's
    /// answer to the error dialog.
    /// </summary>
    public interface IErrorReporter
    {
        void ReportError(Error error, Action<MessageDialogResult> callback = null);

        void ReportError(string errorMessage, Action<MessageDialogResult> callback = null);
    }
}
