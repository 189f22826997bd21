// Stands in for Mono.Android's system managers in Android.App and Android.Content: KeyguardManager
// (the lock screen: a secure lock is set only on a device with an enrolled finger,
// ANDROID_FINGERPRINT=enrolled, as Android asks for one before a finger is enrolled),
// RestrictionsManager (managed app configuration: none is set), ActivityManager (memory facts of
// the host process).
using System;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    [Register ("android/app/KeyguardManager", DoNotGenerateAcw = true)]
    public class KeyguardManager : Java.Lang.Object
    {
        internal KeyguardManager ()
        {
        }

        public bool IsKeyguardSecure => Android.Hardware.Fingerprints.FingerprintManager.Reader == "enrolled";
        public bool IsDeviceSecure => IsKeyguardSecure;
        public bool IsKeyguardLocked => false;
        public bool IsDeviceLocked => false;
        public Android.Content.Intent CreateConfirmDeviceCredentialIntent (Java.Lang.ICharSequence title, Java.Lang.ICharSequence description) => null;
    }

    [Register ("android/app/ActivityManager", DoNotGenerateAcw = true)]
    public class ActivityManager : Java.Lang.Object
    {
        internal ActivityManager ()
        {
        }

        public int MemoryClass => 256;
        public int LargeMemoryClass => 512;
        public bool IsLowRamDevice => false;

        public void GetMemoryInfo (MemoryInfo outInfo)
        {
            var info = GC.GetGCMemoryInfo ();
            outInfo.TotalMem = info.TotalAvailableMemoryBytes;
            outInfo.AvailMem = Math.Max (0, info.TotalAvailableMemoryBytes - info.MemoryLoadBytes);
            outInfo.Threshold = outInfo.TotalMem / 10;
            outInfo.LowMemory = outInfo.AvailMem < outInfo.Threshold;
        }

        [Register ("android/app/ActivityManager$MemoryInfo", DoNotGenerateAcw = true)]
        public class MemoryInfo : Java.Lang.Object
        {
            public long AvailMem { get; set; }
            public long TotalMem { get; set; }
            public long Threshold { get; set; }
            public bool LowMemory { get; set; }
        }
    }
}

namespace Android.Content
{
    [Register ("android/content/RestrictionsManager", DoNotGenerateAcw = true)]
    public class RestrictionsManager : Java.Lang.Object
    {
        internal RestrictionsManager ()
        {
        }

        /// <summary>The app configuration an MDM set: none on this device.</summary>
        public Bundle ApplicationRestrictions => new Bundle ();
        public bool HasRestrictionsProvider => false;
    }
}
