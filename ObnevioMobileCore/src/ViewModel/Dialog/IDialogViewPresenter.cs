/*
 * Presents dialog view models two ways: ShowDialog returns a string token and reports the result
 * through an optional callback, while ShowDialogAsync awaits the result with optional
 * cancellation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public interface IDialogViewPresenter
    {
        string ShowDialog<TResult>(BaseDialogViewModel<TResult> vm, Action<TResult> callback = null) where TResult : BaseDialogResult, new();
        Task<TResult> ShowDialogAsync<TResult>(BaseDialogViewModel<TResult> vm, CancellationTokenSource cancellationTokenSource = null) where TResult : BaseDialogResult, new();
        /// <summary>
        /// CloseDialog and SwitchDialog act on one dialog by the token ShowDialog returned;
        /// CloseAllDialogs closes by view model type.
        /// </summary>
        void CloseDialog(string token);
        void CloseAllDialogs(Type viewModelType);
        void SwitchDialog(string token, object dialog);
        void ShowToast(string text, ToastType tt, ToastDuration duration = ToastDuration.Long);
        bool HasProgressDialogRunning { get; }
    }
}
