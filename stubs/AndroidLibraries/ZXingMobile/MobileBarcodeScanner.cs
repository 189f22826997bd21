// Stands in for ZXing.Net.Mobile's Android scanner: ZXing.Mobile.MobileBarcodeScanner (the
// full-screen scanning activity) and ZXingScannerFragment (the scanning fragment). The options type
// MobileBarcodeScanningOptions is in stubs/Libraries. Plain stand-in: there is no camera here, so a
// scan finds nothing: Scan ends at once with no result (as when the user cancels), and the fragment
// never reports a result.
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        /// <summary>The application the scanner was set up with.</summary>
        public static Application Application { get; private set; }

        public static void Initialize (Application application)
        {
            Application = application ?? throw new ArgumentNullException (nameof (application));
        }

        /// <summary>No camera: the scan ends at once without a result.</summary>
        public Task<Result> Scan (Context context, MobileBarcodeScanningOptions options)
        {
            if (context == null)
                throw new ArgumentNullException (nameof (context));
            return Task.FromResult<Result> (null);
        }
    }

    public class ZXingScannerFragment : AndroidX.Fragment.App.Fragment
    {
        private Action<Result> _scanResultHandler;

        public bool IsScanning { get; private set; }

        /// <summary>Starts waiting for codes; with no camera none is ever found.</summary>
        public void StartScanning (Action<Result> scanResultHandler, MobileBarcodeScanningOptions options = null)
        {
            _scanResultHandler = scanResultHandler ?? throw new ArgumentNullException (nameof (scanResultHandler));
            IsScanning = true;
        }

        public void StopScanning ()
        {
            IsScanning = false;
            _scanResultHandler = null;
        }
    }
}
