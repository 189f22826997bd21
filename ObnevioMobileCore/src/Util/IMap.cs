/*
 * Map summary: a name, an integer access value and a modified timestamp.
 */
using System;

namespace Obnevio.Mobile.Core.Util
{
    public interface IMap
    {
        string Name { get; }

        int Access { get; }

        DateTimeOffset Modified { get; }
    }
}
