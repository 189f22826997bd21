/*
 * Defines the message-style dialog view models. MessageDialogViewModel adds a message and link
 * text to the base dialog, and every other dialog view model here derives from it, mostly by
 * switching the base's OK, Cancel and title flags in its constructor. Two branches track live
 * progress. PrintProgressBarDialogViewModel mirrors a PrintJob through its Refreshed event and
 * confirms itself once the job is ready. ProgressBarDialogViewModel keeps a raw count and a 0–100
 * percent in step, and DownloadProgressDialogViewModel drives that count from byte totals shown as
 * readable sizes. Change notifications are raised by hand for each dependent property so bound
 * views refresh.
 */
using Obnevio.Mobile.Core.Util;
using MvvmCross.Navigation;
using System.Windows.Input;
using MvvmCross.Commands;
using System;
using MvvmCross;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    /// <summary>
    /// Result from a message.
    /// </summary>
    public class MessageDialogResult : BaseDialogResult
    {
    }

    /// <summary>
    /// Represents a view that pops up a simple message. 
    /// </summary>
    public class MessageDialogViewModel : BaseDialogViewModel<MessageDialogResult>
    {
        public string Message { get; set; }

        public string LinkText
        { get; set; }
    }

    public class FingerprintDialogViewModel : MessageDialogViewModel
    {
    }

    public class TACDialogViewModel : MessageDialogViewModel
    {
        /// <summary>
        /// A new command is built on each read; it passes the BaseApp terms-of-use constant to
        /// ShowWebPage.
        /// </summary>
        public ICommand ShowTermsCommand
        {
            get
            {
                return new MvxCommand(() => ShowWebPage(BaseApp.ObnevioTermsOfUse));
            }
        }
        /// <summary>
        /// Same pattern as ShowTermsCommand, using the privacy-policy constant.
        /// </summary>
        public ICommand ShowPrivacyCommand
        {
            get
            {
                return new MvxCommand(() => ShowWebPage(BaseApp.ObnevioPrivacyPolicy));
            }
        }

        public string TermsLinkText
        {
            get
            {
                return Strings.UI_TAC;
            }
        }

        public string PrivacyLinkText
        {
            get
            {
                return Strings.UI_PRIVACY;
            }
        }
    }

    public class DismissableMessageDialogViewModel : MessageDialogViewModel
    {
        public DismissableMessageDialogViewModel()
        {
            // OK is hidden here, but its text is still set to the same don't-show-again string
            // that DontShowDialogText returns.
            OKText = Strings.UI_DONT_SHOW_AGAIN;
            ShowOK = false;
            ShowCancel = false;
        }

        public string DontShowDialogText
        {
            get
            {
                return Strings.UI_DONT_SHOW_AGAIN;
            }
        }
    }

    public class ProgressDialogViewModel : MessageDialogViewModel
    {
        public ProgressDialogViewModel()
        {
            ShowOK = false;
            ShowCancel = false;
        }
    }

    public class ProgressMessageViewModel : MessageDialogViewModel
    {
        public ProgressMessageViewModel()
        {
            ShowOK = false;
            ShowCancel = false;
        }
    }
    
    public class PrintProgressBarDialogViewModel : MessageDialogViewModel
    {
        private PrintJob _job;

        /// <summary>
        /// Subscribes to the job's Refreshed event and seeds Message from the job's current
        /// progress string; the subscription lasts until Dispose.
        /// </summary>
        public PrintProgressBarDialogViewModel(PrintJob job)
        {
            _job = job;
            _job.Refreshed += JobOnRefreshed;
            
            OKText = Strings.UI_HIDE;
            ShowTitle = false;
            Message = _job.DownloadProgressString;
        }

        /// <summary>
        /// Removing the handler before dropping the job means the job no longer holds a delegate to
        /// this dialog; Progress reads _job, so it is not meant to be read after this.
        /// </summary>
        public override void Dispose()
        {
            _job.Refreshed -= JobOnRefreshed;
            _job = null;
            base.Dispose();
        }

        /// <summary>
        /// Read straight from the job with no backing field; views learn of changes only through
        /// the notification raised in JobOnRefreshed.
        /// </summary>
        public float Progress
        {
            get
            {
                return _job.DownloadProgress;
            }
        }

        private void JobOnRefreshed(object sender, EventArgs eventArgs)
        {
            // Once the job reports ready to print, the dialog confirms itself through OK, and the
            // message and progress are still refreshed after that.
            if (_job.IsReadyToPrint)
            {
                OK();
            }
            Message = _job.DownloadProgressString;
            RaisePropertyChanged(() => Progress);
            RaisePropertyChanged(() => Message);
        }
    }

    public class ProgressBarDialogViewModel : MessageDialogViewModel
    {
        public virtual int Progress
        {
            get
            {
                return _progress;
            }
            set
            {
                if (_progress == value)
                {
                    return;
                }
                _progress = value;
                // Percent is derived from the raw count: with Max 200 and value 50, 100f*50/200
                // gives 25, and a Max of 0 yields 0 instead of dividing by zero. The field is
                // written directly, so the ProgressPercent setter's 0–100 check does not apply
                // here.
                _progressPercent = Max > 0 ? (int)(100f * value / Max) : 0;
                RaisePropertyChanged(() => Progress);
                RaisePropertyChanged(() => ProgressPercent);
                RaisePropertyChanged(() => ProgressPercentText);
            }
        }
        private int _progress;

        public virtual int Max
        {
            get
            {
                return _max;
            }
            set
            {
                if (_max == value)
                {
                    return;
                }
                // Only stores and notifies; the stored percent is not recomputed until Progress or
                // ProgressPercent is next set.
                _max = value;
                RaisePropertyChanged(() => Max);
            }
        }
        private int _max;

        public virtual int ProgressPercent
        {
            get
            {
                return _progressPercent;
            }
            set
            {
                // Repeats and values outside 0–100 are ignored. Otherwise the count is derived
                // back from Max: 50 with Max 30 gives 0.5*30 = 15.
                if (_progressPercent == value || value < 0 || value > 100)
                {
                    return;
                }
                _progressPercent = value;
                _progress = (int)((_progressPercent / 100f) * Max);
                RaisePropertyChanged(() => Progress);
                RaisePropertyChanged(() => ProgressPercent);
                RaisePropertyChanged(() => ProgressPercentText);
            }
        }
        private int _progressPercent;

        public string ProgressPercentText
        {
            get
            {
                // Built on each read, for example 25 gives "25%"; both progress setters announce
                // its change.
                return ProgressPercent.ToString() + "%";
            }
        }

        public virtual string ProgressDetailText
        {
            get
            {
                return _progressDetailText;
            }
            set
            {
                _progressDetailText = value;
                RaisePropertyChanged(() => ProgressDetailText);
            }
        }
        private string _progressDetailText;

        public ProgressBarDialogViewModel()
        {
            // Only Cancel is offered while progress runs.
            ShowOK = false;
            ShowCancel = true;
        }
    }

    public class DownloadProgressDialogViewModel : ProgressBarDialogViewModel
    {
        public long BytesReceived
        {
            get
            {
                return _bytesReceived;
            }
            set
            {
                if (_bytesReceived == value)
                {
                    return;
                }
                _bytesReceived = value;
                // While TotalBytes is still 0 the percent is left alone, which avoids a division
                // by zero; setting TotalBytes later recomputes it from the stored received count.
                if (TotalBytes != 0)
                {
                    // Example: 512 of 2048 bytes gives 0.25*100 = 25, routed through the
                    // ProgressPercent setter, which also rewrites Progress as that share of Max.
                    ProgressPercent = (int)((float)_bytesReceived / TotalBytes * 100);
                }
                BytesReceivedText = BytesToString(_bytesReceived);
            }
        }
        private long _bytesReceived;

        public long TotalBytes
        {
            get
            {
                return _totalBytes;
            }
            set
            {
                if (_totalBytes == value)
                {
                    return;
                }
                _totalBytes = value;
                if (_totalBytes != 0)
                {
                    ProgressPercent = (int)((float)BytesReceived / _totalBytes * 100); 
                }
                TotalBytesText = BytesToString(_totalBytes);
            }
        }
        private long _totalBytes;

        public string BytesReceivedText
        {
            get
            {
                return _bytesReceivedText;
            }
            set
            {
                _bytesReceivedText = value;
                RaisePropertyChanged(() => BytesReceivedText);
                // ProgressDetailText is composed from both size strings, so it is announced again
                // whenever either one changes.
                RaisePropertyChanged(() => ProgressDetailText);
            }
        }
        private string _bytesReceivedText;

        public string TotalBytesText
        {
            get
            {
                return _totalBytesText;
            }
            set
            {
                _totalBytesText = value;
                RaisePropertyChanged(() => TotalBytesText);
                RaisePropertyChanged(() => ProgressDetailText);
            }
        }
        private string _totalBytesText;

        public override string ProgressDetailText
        {
            get
            {
                // Joins the two formatted sizes, for example "512B/2KB"; this getter replaces the
                // base's stored value.
                return BytesReceivedText + "/" + TotalBytesText;
            }
        }

        private static string BytesToString(long byteCount)
        {
            string[] suf = { "B", "KB", "MB", "GB", "TB", "PB", "EB" }; //Longs run out around EB
            // Zero returns early because the logarithm of 0 is negative infinity.
            if (byteCount == 0)
                return "0" + suf[0];
            long bytes = Math.Abs(byteCount);
            // The unit index is the whole number of powers of 1024 in the size. For 1536, log base
            // 1024 is about 1.06, so place is 1 and 1536/1024 = 1.5, printed as "1.5KB". Math.Sign
            // restores a negative sign, and the number is formatted with the current culture.
            int place = Convert.ToInt32(Math.Floor(Math.Log(bytes, 1024)));
            double num = Math.Round(bytes / Math.Pow(1024, place), 2);
            return (Math.Sign(byteCount) * num).ToString() + suf[place];
        }
    }

    public class CancelableProgressDialogViewModel : MessageDialogViewModel
    {
        public string CancelButtonText { get; set; }

        public CancelableProgressDialogViewModel()
        {
            ShowOK = false;
            ShowCancel = true;
            CancelText = CancelButtonText;
            ShowTitle = false;
        }
    }
}
