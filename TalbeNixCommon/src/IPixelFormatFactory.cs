/*
 * Declares lookups that turn depth or format names, numeric codes, or a depth with a channel count
 * into PixelDepth and PixelFormat objects, plus checks that a name or code is recognised.
 */
namespace TalbeNixCommon
{
  public interface IPixelFormatFactory
  {
    PixelDepth GetPixelDepthByName(string depthName);
    PixelDepth GetPixelDepthByValue(int cvDepth);

    PixelFormat GetPixelFormatByName(string formatName);
    PixelFormat GetPixelFormatByValue(int cvType);
    PixelFormat GetPixelFormatByDepthChannels(int cvDepth, int channels);
    PixelFormat GetPixelFormatByDepthNameChannels(string depthName, int channels);

    bool ValidatePixelDepthName(string depthName);
    bool ValidatePixelDepthValue(int cvDepth);
    bool ValidatePixelFormatName(string formatName);
    bool ValidatePixelFormatValue(int cvType);
  }
}
