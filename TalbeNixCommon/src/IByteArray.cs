/*
 * Declares a disposable byte buffer with offset-based reads, writes and copies into another
 * IByteArray, plus a whole-buffer copy.
 */
using System;

namespace TalbeNixCommon
{
  public interface IByteArray : IDisposable
  {
    int Length { get; }
    void Write(int writeStart, byte[] data, int dataStart, int count);
    void Read(int readStart, byte[] data, int dataStart, int count);
    void CopyTo(int thisStart, IByteArray other, int otherStart, int count);
    byte[] GetAllBytes();
  }
}
