/*
 * Declares a disposable, indexable quad collection that can be cleared, appended to and copied
 * into a List.
 */
using System;
using System.Collections.Generic;

namespace TalbeNixCommon
{
  public interface IQuadArray : IDisposable
  {
    int Count { get; }
    IQuad this[int index] { get; }
    void Clear();
    void Add(IQuad quad);
    List<IQuad> ToList();
  }
}
