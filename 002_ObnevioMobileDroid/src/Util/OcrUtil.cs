using Java.Util.Concurrent;
using Obnevio.Mobile.Core.Util;
using MvvmCross;

namespace Obnevio.Mobile.Droid.Util
{
    /// <summary>
    /// Declares IOcrUtil support with no members of its own.
    /// </summary>
    public class OcrUtil : IOcrUtil
    {
    }
}
