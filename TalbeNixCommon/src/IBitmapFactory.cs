/*
 * Declares bitmap creation, format change, cropping, resizing, flip-rotation, thresholding,
 * decoding and JPEG or PNG encoding; each transform takes a bitmap and returns an IBitmap, and the
 * EncodeJpeg overloads differ only by an explicit quality argument.
 */
namespace TalbeNixCommon
{
  public interface IBitmapFactory
  {
    IBitmap CreateBitmap(int width, int height, PixelFormat format);

    IBitmap ChangeBitmapFormat(IBitmap bitmap, PixelFormat newFormat);
    IBitmap CropBitmap(IBitmap bitmap, int left, int top, int width, int height);
    IBitmap ResizeBitmap(IBitmap bitmap, int newWidth, int newHeight);
    IBitmap FlipRotateBitmap(IBitmap bitmap, int degrees);

    IBitmap SimpleThresholdBitmap(IBitmap bitmap, int grayThreshold);

    IBitmap DecodeBitmap(byte[] byteArray);
    byte[] EncodeJpeg(IBitmap bitmap);
    byte[] EncodeJpeg(IBitmap bitmap, int jpegQuality);
    byte[] EncodePng(IBitmap bitmap);
  }
}
