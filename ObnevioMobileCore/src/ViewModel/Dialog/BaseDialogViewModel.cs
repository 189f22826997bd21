/*
 * Provides the shared dialog view model: bindable title, folder and volume texts, button captions
 * and visibility flags, and the OK, Cancel and Close commands. The non-generic base only declares
 * OK and Cancel. The generic subclass implements them by making sure a typed result exists,
 * raising Close, and then passing the result to CallbackAction. Result is stored once in the base,
 * and the generic Result property reads it through a cast, so both levels see the same object.
 * Subclasses usually fill Result in their own OK before calling base.OK.
 */
using System;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public abstract class BaseDialogViewModel : BaseViewModel
    {
        #region Title View part
        protected string _title;
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }
        #endregion

        #region Folder View part
        protected string _folder;
        public string Folder
        {
            get
            {
                return _folder;
            }
            set
            {
                _folder = value;
                RaisePropertyChanged(() => Folder);
            }
        }
        #endregion

        #region Volum View part
        protected string _volume;
        public string Volume
        {
            get
            {
                return _volume;
            }
            set
            {
                _volume = value;
                RaisePropertyChanged(() => Volume);
            }
        }

        /// <summary>
        /// Defaults to true; nothing in this class reads it.
        /// </summary>
        public bool CanCancelFromOutside { get; set; } = true;

        #endregion

        #region Ctor
        /// <summary>
        /// Defaults: both buttons are shown with localized captions, the title is shown and OK is
        /// enabled. Subclass constructors run after this one and may change any of these.
        /// </summary>
        public BaseDialogViewModel()
        {
            OKText = Resources.Strings.UI_OK;
            CancelText = Resources.Strings.UI_CANCEL;
            ShowOK = true;
            ShowCancel = true;
            ShowTitle = true;
            OKEnabled = true;
            PreventDismissWhenOpenMobileLink = false;
        }
        #endregion
        #region Public props
        public string OKText { get; set; }
        public string CancelText { get; set; }
        public bool CancelDisabled { get; set; }

        public bool ShowTitle { get; set; }
        public bool ShowOK { get; set; }
        public bool ShowCancel { get; set; }
        /// <summary>
        /// False only when ShowOK and ShowCancel are both false.
        /// </summary>
        public bool ShouldShowButtonBar { get { return ShowOK || ShowCancel; } }
        public bool PreventDismissWhenOpenMobileLink { get; set; }
        protected bool _OKEnabled;
        #endregion

        #region Public methods

        /// <summary>
        /// Virtual so a dialog can compute enablement from its input instead of the stored flag;
        /// the setter still raises change notification.
        /// </summary>
        public virtual bool OKEnabled
        {
            get
            {
                return _OKEnabled;
            }
            set
            {
                _OKEnabled = value;
                RaisePropertyChanged(() => OKEnabled);
            }
        }

        /// <summary>
        /// Each read of the property builds a new MvxCommand around the virtual OK or Cancel, so a
        /// subclass override is what runs.
        /// </summary>
        public ICommand OKCommand => new MvxCommand(OK);
        public bool CancelEnabled => !CancelDisabled;
        public ICommand CancelCommand => new MvxCommand(Cancel);

        /// <summary>
        /// Raises Close without calling OK or Cancel, so no result is built and CallbackAction is
        /// not invoked.
        /// </summary>
        public ICommand CloseCommand => new MvxCommand(() =>
            {
                FireCloseEvent();
            });
        #endregion

        #region Events
        public event EventHandler Close;
        #endregion
        #region Abstract methods and helpers

        protected abstract void OK();

        protected abstract void Cancel();
        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected void FireCloseEvent()
        {
            if (Close != null)
            {
                Close.Invoke(this, EventArgs.Empty);
            }
        }

        #endregion

        public DialogStyle Style { get; set; }
        /// <summary>
        /// Holds the result for every result type; the generic class reads it back with an "as"
        /// cast.
        /// </summary>
        public BaseDialogResult Result { get; set; }
    }

    public class BaseDialogViewModel<TResult> : BaseDialogViewModel where TResult : BaseDialogResult, new()
    {
        /// <summary>
        /// Hides the base Result with a typed view. A stored result of another type reads as null
        /// here, so OK would then replace it with a new TResult.
        /// </summary>
        new public TResult Result
        {
            get
            {
                return base.Result as TResult;
            }
            set
            {
                base.Result = value;
            }
        }

        public Action<TResult> CallbackAction { get; set; }

        /// <summary>
        /// Creates a default result if none was set, closes the dialog, and then hands the result
        /// to the callback, so the close happens before the callback runs.
        /// </summary>
        protected override void OK()
        {
            if (Result == null)
            {
                Result = new TResult();
            }
            FireCloseEvent();
            if (CallbackAction != null)
            {
                CallbackAction(Result);
            }
        }

        /// <summary>
        /// When CancelDisabled is true, the call returns without closing. Otherwise the result, new
        /// or existing, is flagged IsCanceled so the callback can tell it apart from OK.
        /// </summary>
        protected override void Cancel()
        {
            if (CancelDisabled)
                return;

            if (Result == null)
            {
                Result = new TResult() { IsCanceled = true };
            }
            else
                Result.IsCanceled = true;
            FireCloseEvent();
            if (CallbackAction != null)
            {
                CallbackAction(Result);
            }
        }
    }
}
