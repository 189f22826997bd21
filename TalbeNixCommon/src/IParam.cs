/*
 * Declares a disposable string-to-string parameter map with add, lookup, membership and removal.
 */
using System;

namespace TalbeNixCommon
{
  public interface IParam : IDisposable
  {
    void Add(String paramName, String paramValue);
    bool ContainsKey(String paramName);
    bool TryGetValue(String paramName, out String paramValue);
    void Remove(String paramName);
  }
}
