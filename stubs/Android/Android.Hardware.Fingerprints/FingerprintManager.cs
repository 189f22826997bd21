// Stands in for Mono.Android's Android.Hardware.Fingerprints.FingerprintManager (the fingerprint
// reader); 002 only imports the namespace, FingerprintManagerCompat reads the reader through it.
// The device has a reader when ANDROID_FINGERPRINT says so: `enrolled` (a finger enrolled, and so
// a secure lock screen, as Android asks one before a finger is enrolled) or `none` (no finger
// enrolled); without it, no reader. An authentication listens until a finger the host lays on the
// reader (Touch) is recognised or it is cancelled: the enrolled finger ends it as succeeded, an
// unknown finger is reported as failed and it listens on.
using System;
using Android.Runtime;

namespace Android.Hardware.Fingerprints
{
    [Register ("android/hardware/fingerprint/FingerprintManager", DoNotGenerateAcw = true)]
    public class FingerprintManager : Java.Lang.Object
    {
        static readonly object gate = new object ();
        static (Func<bool, bool> Touch, Func<bool> Canceled)? listening;

        internal FingerprintManager ()
        {
        }

        /// <summary>What ANDROID_FINGERPRINT says: enrolled, none, else no reader.</summary>
        internal static string Reader {
            get {
                var reader = Environment.GetEnvironmentVariable ("ANDROID_FINGERPRINT")?.Trim ().ToLowerInvariant ();
                return reader == "enrolled" || reader == "none" ? reader : null;
            }
        }

        public bool IsHardwareDetected => Reader != null;
        public bool HasEnrolledFingerprints => Reader == "enrolled";

        /// <summary>
        /// Not a Mono.Android member: the reader listens for a finger until the authentication is
        /// over or cancelled; the touch hands it whether the finger is the enrolled one and returns
        /// whether the authentication is over. A new authentication takes the reader from the one
        /// before.
        /// </summary>
        internal static void Listen (Func<bool, bool> touch, Func<bool> canceled)
        {
            lock (gate)
                listening = (touch, canceled);
        }

        /// <summary>
        /// Not a Mono.Android member: the user lays a finger on the reader, the enrolled one or an
        /// unknown one. False when no authentication listens (the app asks for no finger).
        /// </summary>
        public static bool Touch (bool enrolledFinger)
        {
            (Func<bool, bool> Touch, Func<bool> Canceled) listener;
            lock (gate) {
                if (!IsListening)
                    return false;
                listener = listening.Value;
            }
            if (listener.Touch (enrolledFinger && Reader == "enrolled"))
                lock (gate)
                    if (listening == listener)
                        listening = null;
            return true;
        }

        /// <summary>Not a Mono.Android member: whether an authentication listens for a finger.</summary>
        public static bool IsListening {
            get {
                lock (gate)
                    return listening != null && !listening.Value.Canceled ();
            }
        }
    }
}
