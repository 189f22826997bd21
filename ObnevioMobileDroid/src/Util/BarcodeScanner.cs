/*
 * Android barcode scanning: each call creates a new ZXing scanner and runs it on the current top
 * activity resolved from MvvmCross, returning the scan's task.
 */
using System.Threading.Tasks;
using ZXing;
using ZXing.Mobile;
using Obnevio.Mobile.Core.Util;
using MvvmCross;

namespace Obnevio.Mobile.Droid.Util
{
	public class BarcodeScanner : IBarcodeScanner
	{
		public Task<Result> Scan(MobileBarcodeScanningOptions options)
		{
			var mobileBarcodeScanner = new MobileBarcodeScanner();
			return mobileBarcodeScanner.Scan(Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>().Activity, options);
		} 
		
	}
}
