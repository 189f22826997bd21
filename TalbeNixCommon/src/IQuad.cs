/*
 * Declares a disposable quadrilateral with flat coordinates, per-corner access and a geometric
 * validity flag.
 */
using System;

namespace TalbeNixCommon
{
  public interface IQuad : IDisposable
  {
    bool GeometricallyValid { get; }
    double[] Coords { get; }
    void GetCorner(int cornerIndex, out double cornerX, out double cornerY);
  }
}
