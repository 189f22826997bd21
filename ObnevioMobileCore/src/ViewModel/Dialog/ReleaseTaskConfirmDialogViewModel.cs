/*
 * Confirms releasing a task and offers an optional keep-draft checkbox. ToggleKeepDraftCommand
 * flips KeepDraft, which notifies bindings, and OK copies the current value into a
 * ReleaseTaskConfirmDialogResult.
 */
using System.Windows.Input;
using MvvmCross.Commands;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public class ReleaseTaskConfirmDialogResult : BaseDialogResult
    {
        public bool KeepDraft { get; set; }
    }

    public class ReleaseTaskConfirmDialogViewModel : BaseDialogViewModel<ReleaseTaskConfirmDialogResult>
    {
        public string Message { get; set; }

        public string KeepDraftText { get; set; }

        public bool ShouldShowKeepDraftCheckbox { get; set; }

        /// <summary>
        /// Inverse of ShouldShowKeepDraftCheckbox. Neither property raises change notifications, so
        /// both should be set before the view binds.
        /// </summary>
        public bool ShouldHideKeepDraftCheckbox
        {
            get { return !ShouldShowKeepDraftCheckbox; }
        }

        private bool _keepDraft;
        public bool KeepDraft
        {
            get { return _keepDraft; }
            set
            {
                _keepDraft = value;
                RaisePropertyChanged(() => KeepDraft);
            }
        }

        public ICommand ToggleKeepDraftCommand
        {
            // Toggles through the KeepDraft property so that the change notification fires. A new
            // command is created on every read.
            get { return new MvxCommand(() => KeepDraft = !KeepDraft); }
        }

        protected override void OK()
        {
            Result = new ReleaseTaskConfirmDialogResult()
            {
                KeepDraft = KeepDraft
            };
            base.OK();
        }
    }
}
