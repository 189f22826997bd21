/*
 * Awaitable ZXing barcode scan that takes scanning options and returns a Result.
 */
using System.Threading.Tasks;
using ZXing;
using ZXing.Mobile;

namespace Obnevio.Mobile.Core.Util
{
    public interface IBarcodeScanner
    {
        Task<Result> Scan(MobileBarcodeScanningOptions options);
    }
}
