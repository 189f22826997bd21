// Stands in for Mono.Android's Android.Hardware.Fingerprints.FingerprintManager (the fingerprint
// reader); 002 only imports the namespace. The device has no fingerprint hardware.
using Android.Runtime;

namespace Android.Hardware.Fingerprints
{
    [Register ("android/hardware/fingerprint/FingerprintManager", DoNotGenerateAcw = true)]
    public class FingerprintManager : Java.Lang.Object
    {
        internal FingerprintManager ()
        {
        }

        public bool IsHardwareDetected => false;
        public bool HasEnrolledFingerprints => false;
    }
}
