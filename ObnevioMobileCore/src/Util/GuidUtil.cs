/*
 * Implements IGuidUtil by returning a fresh Guid.NewGuid value on each call.
 */
using System;

namespace Obnevio.Mobile.Core.Util
{
    public class GuidUtil : IGuidUtil
    {
        public Guid NewGuid()
        {
			return Guid.NewGuid();
        }

    }
}
