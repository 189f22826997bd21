/*
 * Injectable source of new Guid values through NewGuid.
 */
using System;

namespace Obnevio.Mobile.Core.Util
{
    public interface IGuidUtil
    {
        Guid NewGuid();
    }
}
