using Obnevio.Mobile.Core.ViewModel.Dialog;
using System;

namespace Obnevio.Mobile.Core.Model
{
    /// <summary>
    /// Shows an error to the user and logs it. The callback runs when the user closes the error
    /// dialog.
    /// </summary>
    public interface IErrorReporter
    {
        void ReportError(Error error, Action<MessageDialogResult> callback = null);

        /// <summary>
        /// Reports a plain message as an error.
        /// </summary>
        void ReportError(string errorMessage, Action<MessageDialogResult> callback = null);
    }
}
