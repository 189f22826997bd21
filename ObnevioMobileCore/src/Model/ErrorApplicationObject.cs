using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Base;
using System;

namespace Obnevio.Mobile.Core.Model
{
	/// <summary>
	/// This class is used to
	/// 1. report error using MVVM core feature in this PCL project (in the main thread)
	/// 2. we can perform NLog error log
	/// </summary>
	public class ErrorApplicationObject : MvxMainThreadDispatchingObject, IErrorReporter
	{
		public void ReportError(Error error, Action<MessageDialogResult> callback = null)
		{
			// Dialogs must be shown on the UI thread, so this is dispatched; logging below does
			// not wait for it.
			InvokeOnMainThread(() =>
			{
				Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog(new MessageDialogViewModel
				{
					Title = Resources.Strings.UI_ERROR,
					Message = error.Message,
					ShowCancel = false
				}, callback);
			}, true);

			// Logging is optional and is skipped when no logger is registered.
			if (Mvx.IoCProvider.CanResolve<INLogUtil>())
			{
				// Braces are doubled so the logger does not treat them as format placeholders.
				Mvx.IoCProvider.Resolve<INLogUtil>().Error(error.ToString().Replace("{", "{{").Replace("}", "}}"), "");
			}
		}

		/// <summary>
		/// Source is left at its default here.
		/// </summary>
		public void ReportError(string errorMessage, Action<MessageDialogResult> callback = null)
		{
			ReportError(new Error
			{
				Message = errorMessage
			}, callback);
		}
	}
}
