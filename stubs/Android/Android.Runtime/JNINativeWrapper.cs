// Stands in for Mono.Android's Android.Runtime.JNINativeWrapper (wraps callbacks that Java calls).
using System;

namespace Android.Runtime
{
    public static class JNINativeWrapper
    {
        /// <summary>No JVM calls back here, so the callback is handed back as it is.</summary>
        public static Delegate CreateDelegate (Delegate dlg)
        {
            return dlg;
        }
    }
}
