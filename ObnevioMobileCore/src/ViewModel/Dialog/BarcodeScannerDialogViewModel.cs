/*
 * Holds the ZXing scanning options and the last scan result for a barcode dialog, and on OK
 * returns the scanned text.
 */
using System.Linq.Expressions;
using MvvmCross.Commands;
using ZXing;
using LfStrings = Obnevio.Mobile.Core.Resources.Strings;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public class BarcodeScannerDialogResult : BaseDialogResult
    {
        public string Text { get; set; }
    }

    public class BarcodeScannerDialogViewModel : BaseDialogViewModel<BarcodeScannerDialogResult>
    {
        /// <summary>
        /// The view sets this when a scan finishes.
        /// </summary>
        public Result ScanResult { get; set; }

        public ZXing.Mobile.MobileBarcodeScanningOptions ScanningOptions { get; set; } = new ZXing.Mobile.MobileBarcodeScanningOptions();

        public string FlashText
        {
            get => LfStrings.UI_FLASH;
        }

        protected override void OK()
        {
            // Text is null if no scan result was set.
            Result = new BarcodeScannerDialogResult()
            {
                Text = ScanResult?.Text,
            };
            base.OK();
        }
    }
}
