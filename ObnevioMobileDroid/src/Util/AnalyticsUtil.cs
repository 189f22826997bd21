/*
 * Android analytics helper that identifies a caller by walking the call stack.
 */
using System.Diagnostics;
using System.Reflection;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Droid.Util
{
    public class AnalyticsUtil : IAnalyticsUtil
    {
        /// <inheritdoc />
        public bool CanGetCallerInfo() => true;

        /// <inheritdoc />
        public string GetCallerInfo()
        {
            // Frame 0 is GetCallerInfo and frame 1 its direct caller, so skipping two frames
            // yields that caller's caller, returned as namespace-qualified type name plus method
            // name.
            var caller = new StackFrame(skipFrames: 2).GetMethod();
            var methodName = caller.Name;
            return $"{caller.DeclaringType.FullName}.{methodName}";
        }

        /// <inheritdoc />
        public void TrackEventWithCallerInfo(string callerInfo) { }
    }
}
