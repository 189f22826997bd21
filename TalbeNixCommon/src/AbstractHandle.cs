/*
 * Owns a native pointer that subclasses free in ReleaseHandle; the pointer is readable only while
 * non-zero, and Dispose or the finalizer zeroes it before releasing.
 */
using System;

namespace TalbeNixCommon
{
  public abstract class AbstractHandle : IDisposable
  {
    private IntPtr m_ptr;
    protected abstract void ReleaseHandle(IntPtr ptr);
    public abstract String FriendlyTypeName { get; }

    public IntPtr UnsafePointer
    {
      get
      {
        if (IsInvalid)
        {
          throw new ObjectDisposedException(FriendlyTypeName);
        }

        return m_ptr;
      }
    }

    private AbstractHandle()
    {
      m_ptr = IntPtr.Zero;
    }

    protected AbstractHandle(IntPtr ptr)
      : this()
    {
      if (ptr == IntPtr.Zero)
      {
        // Zero is the released marker, so a handle built on it would already read as disposed.
        throw new ArgumentNullException("ptr", "A non-null IntPtr is required for AbstractHandle constructor.");
      }

      m_ptr = ptr;
    }

    public bool IsInvalid
    {
      get { return m_ptr == IntPtr.Zero; }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected void Dispose(bool isDisposing)
    {
      IntPtr oldPtr = m_ptr;
      // Clearing first means a repeated Dispose sees zero and skips ReleaseHandle.
      m_ptr = IntPtr.Zero;

      if (oldPtr != IntPtr.Zero)
      {
        ReleaseHandle(oldPtr);
      }
    }

    ~AbstractHandle()
    {
      Dispose(false);
    }
  }
}
