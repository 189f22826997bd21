// Stands in for Mono.Android's Android.Graphics.BitmapExtensions and AndroidBitmapInfo (a bitmap's
// size and layout as the native bitmap API reports it).
namespace Android.Graphics
{
    public enum AndroidBitmapFormat
    {
        None = 0,
        Rgba8888 = 1,
        Rgb565 = 4,
        Rgba4444 = 7,
        A8 = 8,
    }

    public struct AndroidBitmapInfo
    {
        public uint Width;
        public uint Height;
        public uint Stride;
        public AndroidBitmapFormat Format;
        public uint Flags;
    }

    public static class BitmapExtensions
    {
        public static AndroidBitmapInfo GetBitmapInfo (this Bitmap bitmap)
        {
            // Any config but Rgb565 and Alpha8 reports Rgba8888 here, where the native API also
            // reports Rgba4444.
            return new AndroidBitmapInfo {
                Width = (uint) bitmap.Width,
                Height = (uint) bitmap.Height,
                Stride = (uint) bitmap.RowBytes,
                Format = bitmap.BitmapConfig == Bitmap.Config.Rgb565 ? AndroidBitmapFormat.Rgb565 : bitmap.BitmapConfig == Bitmap.Config.Alpha8 ? AndroidBitmapFormat.A8 : AndroidBitmapFormat.Rgba8888,
            };
        }
    }
}
