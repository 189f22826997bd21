/*
 * Dialog views for messages, terms, fingerprint prompts and progress, each built on BaseDialogView
 * with MessageDialogResult as the result type. Each class picks a layout through DialogResource;
 * some also set the theme, the width mode or whether a touch outside cancels the dialog.
 * DismissableMessageDialogView turns on both OK and Cancel before the dialog is built.
 * ProgressDialogView shrinks its window to wrap its content after the base dialog exists.
 */
using Android.OS;
using Android.Views;
using Obnevio.Mobile.Core.ViewModel.Dialog;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    public class MessageDialogView : BaseDialogView<MessageDialogViewModel, MessageDialogResult>
    {
        protected override int DialogResource
        {
            get { return Resource.Layout.DialogMessage; }
        }

        public override Android.App.Dialog OnCreateDialog(Bundle savedState)
        {
            return base.OnCreateDialog(savedState);
        }

        /// <summary>
        /// Message, dismissable message, terms, fingerprint and cancelable-progress dialogs all
        /// turn off ExtendFullWidth.
        /// </summary>
        protected override bool ExtendFullWidth => false;
    }

    public class DismissableMessageDialogView : BaseDialogView<DismissableMessageDialogViewModel, MessageDialogResult>
    {
        protected override int DialogResource
        {
            get { return Resource.Layout.DialogMessage; }
        }

        public override Android.App.Dialog OnCreateDialog(Bundle savedState)
        {
            // Both buttons are switched on before the base call builds the dialog, so the
            // dismissable variant always offers OK and Cancel whatever the caller set.
            this.ViewModel.ShowOK = true;
            this.ViewModel.ShowCancel = true;
            base.OnCreateDialog(savedState);

            // Returns AlertDialogView, not the value returned by the base call, which is
            // discarded.
            return this.AlertDialogView;
        }

        protected override bool ExtendFullWidth => false;
    }

    public class TACDialogView : BaseDialogView<TACDialogViewModel, MessageDialogResult>
    {
        protected override int DialogResource
        {
            get { return Resource.Layout.TACDialog; }
        }

        protected override bool ExtendFullWidth => false;
    }

    public class FingerprintDialogView : BaseDialogView<FingerprintDialogViewModel, MessageDialogResult>
    {
        protected override int DialogResource
        {
            get { return Resource.Layout.DialogFingerPrint; }
        }

        protected override bool ExtendFullWidth => false;
    }

    public class ProgressDialogView : BaseDialogView<ProgressDialogViewModel, MessageDialogResult>
    {
        protected override int DialogTheme { get { return Resource.Style.Dialog_NoTitle; } }
        protected override int DialogResource
        {
            get { return Resource.Layout.DialogProgress; }
        }

        protected override bool CanceledOnTouchOutside
        {
            // Evaluated whenever the base reads it, so touch-outside cancelling follows
            // CancelDisabled at that moment.
            get { return !ViewModel.CancelDisabled; }
        }

        public override Android.App.Dialog OnCreateDialog(Bundle savedState)
        {
            var dialog = base.OnCreateDialog(savedState);

            // -2 is Android's WRAP_CONTENT, so the window takes only the size of the progress
            // content instead of a fixed or full width.
            dialog.Window.SetLayout(-2, -2);
            return dialog;
        }
    }

    public class ProgressMessageDialogView : BaseDialogView<ProgressMessageViewModel, MessageDialogResult>
    {
        protected override int DialogResource
        {
            get { return Resource.Layout.DialogMessage; }
        }
    }

    public class ProgressBarDialogView : BaseDialogView<ProgressBarDialogViewModel, MessageDialogResult>
    {
        protected override int DialogResource
        {
            get { return Resource.Layout.DialogProgressOfflineDownload; }
        }
    }

    public class DownloadProgressDialogView : BaseDialogView<DownloadProgressDialogViewModel, MessageDialogResult>
    {
        protected override int DialogResource
        {
            get { return Resource.Layout.DialogProgressOfflineDownload; }
        }

        /// <summary>
        /// Download progress cannot be cancelled by touching outside; the plain progress-bar
        /// dialog, which shares its layout, leaves the base default.
        /// </summary>
        protected override bool CanceledOnTouchOutside
        {
            get { return false; }
        }
    }

    public class CancelableProgressDialogView : BaseDialogView<CancelableProgressDialogViewModel, MessageDialogResult>
    {
        protected override int DialogResource
        {
            get { return Resource.Layout.DialogProgressCancelable; }
        }

        protected override bool CanceledOnTouchOutside => true;

        protected override bool ExtendFullWidth => false;
    }
}
