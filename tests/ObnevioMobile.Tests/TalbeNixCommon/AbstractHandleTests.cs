/*
 * Checks through a counting subclass that a BitmapHandle disposed twice releases its pointer only
 * once and then refuses access to it.
 */
using System;
using TalbeNixCommon;
using Xunit;

namespace ObnevioMobile.Tests.TalbeNixCommon
{
  public class AbstractHandleTests
  {
    private sealed class CountingBitmapHandle : BitmapHandle
    {
      public int Releases;

      public CountingBitmapHandle(IntPtr ptr) : base(ptr)
      {
      }

      /// <summary>
      /// Only counts calls and frees nothing, so the arbitrary pointer is never touched.
      /// </summary>
      protected override void ReleaseHandle(IntPtr ptr)
      {
        Releases++;
      }
    }

    [Fact]
    public void ReleasedHandleRefusesUseAndIsReleasedOnce()
    {
      var handle = new CountingBitmapHandle(new IntPtr(42));
      Assert.Equal(new IntPtr(42), handle.UnsafePointer);

      handle.Dispose();
      // The second Dispose must not call ReleaseHandle again.
      handle.Dispose();

      Assert.Equal(1, handle.Releases);
      Assert.True(handle.IsInvalid);
      var error = Assert.Throws<ObjectDisposedException>(() => handle.UnsafePointer);
      // The exception message names the handle's type.
      Assert.Contains("BitmapHandle", error.Message);
    }
  }
}
