// Stands in for ZXing.Net.Mobile's ZXing.Mobile.MobileBarcodeScanningOptions (the settings a
// camera barcode scan runs with). Plain class with the members the code sets.
namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        /// <summary>
        /// Whether the scanner view follows the device rotation; null leaves the scanner's default.
        /// </summary>
        public bool? AutoRotate { get; set; }
    }
}
