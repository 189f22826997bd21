/*
 * Handle base for byte arrays, adding only the name reported when a disposed pointer is read.
 */
using System;

namespace TalbeNixCommon
{
  public abstract class ByteArrayHandle : AbstractHandle
  {
    protected ByteArrayHandle(IntPtr ptr)
      : base(ptr)
    {
    }

    public override String FriendlyTypeName
    {
      get { return "ByteArrayHandle"; }
    }
  }
}
