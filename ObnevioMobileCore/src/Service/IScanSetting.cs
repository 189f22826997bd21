/*
 * Scan settings: a destination folder, an integer scan source, and an output format taken from
 * ImageScannerFormat1.
 */
namespace Obnevio.Mobile.Core.Service
{
    public interface IScanSetting
    {
        string FolderPath { get; set; }

        int ScanSource { get; set; }

        ImageScannerFormat1 ImageFormat { get; set; }
    }

    public enum ImageScannerFormat1
    {
        Jpeg,
        Png,
        DeviceIndependentBitmap,
        Tiff,
        Xps,
        OpenXps,
        Pdf
    }
}
