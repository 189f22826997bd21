/*
 * Handle base for bitmaps that only supplies the name used in ObjectDisposedException messages.
 */
using System;

namespace TalbeNixCommon
{
  public abstract class BitmapHandle : AbstractHandle
  {
    protected BitmapHandle(IntPtr ptr)
      : base(ptr)
    {
    }

    public override String FriendlyTypeName
    {
      get { return "BitmapHandle"; }
    }
  }
}
