/*
 * Declares construction of byte arrays from a length or existing data, and of quads and quad
 * arrays, empty or from IQuad collections.
 */
using System.Collections.Generic;

namespace TalbeNixCommon
{
  public interface IDataTypeFactory
  {
    IByteArray CreateByteArray(int initialLength);
    IByteArray CreateByteArrayFromData(byte[] data);

    IQuad CreateQuad(double[] arrCoords);
    IQuadArray CreateQuadArray();
    IQuadArray CreateQuadArrayFromCollection<T>(IEnumerable<T> quadCollection) where T : IQuad;
  }
}
