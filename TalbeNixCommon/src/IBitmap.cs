/*
 * Declares a disposable bitmap exposing its size, pixel format and depth, channel count, and
 * numeric depth and type codes.
 */
using System;

namespace TalbeNixCommon
{
  public interface IBitmap : IDisposable
  {
    int Width { get; }
    int Height { get; }
    PixelFormat Format { get; }
    PixelDepth Depth { get; }
    int Channels { get; }
    int CvDepth { get; }
    int CvType { get; }
  }
}
