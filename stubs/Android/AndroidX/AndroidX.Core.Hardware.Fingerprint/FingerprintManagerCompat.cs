// Stands in for AndroidX.Core.Hardware.Fingerprint.FingerprintManagerCompat (Xamarin.AndroidX.Core):
// fingerprint authentication on the device's reader (Android.Hardware.Fingerprints.FingerprintManager,
// which ANDROID_FINGERPRINT sets up). Without a reader Authenticate answers at once with the
// "hardware unavailable" error, without an enrolled finger with "no fingerprints"; else the reader
// listens, and the finger laid on it ends in the callback's succeeded method (the enrolled finger,
// with the crypto object it was given) or its failed method (an unknown finger; it listens on), on
// the handler's thread (the main thread without one).
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace AndroidX.Core.Hardware.Fingerprint
{
    [Register ("androidx/core/hardware/fingerprint/FingerprintManagerCompat", DoNotGenerateAcw = true)]
    public sealed class FingerprintManagerCompat : Java.Lang.Object
    {
        /// <summary>Error code: the hardware is unavailable.</summary>
        const int FingerprintErrorHwUnavailable = 1;

        /// <summary>Error code: no fingerprint is enrolled.</summary>
        const int FingerprintErrorNoFingerprints = 11;

        readonly Context context;

        FingerprintManagerCompat (Context context)
        {
            this.context = context;
        }

        public static FingerprintManagerCompat From (Context context)
        {
            if (context == null)
                throw new ArgumentNullException (nameof (context));
            return new FingerprintManagerCompat (context);
        }

        public bool IsHardwareDetected => Reader.IsHardwareDetected;

        public bool HasEnrolledFingerprints => Reader.HasEnrolledFingerprints;

        static Android.Hardware.Fingerprints.FingerprintManager Reader => new Android.Hardware.Fingerprints.FingerprintManager ();

        public void Authenticate (CryptoObject crypto, int flags, AndroidX.Core.OS.CancellationSignal cancel, AuthenticationCallback callback, Handler handler)
        {
            if (callback == null)
                throw new ArgumentNullException (nameof (callback));
            if (cancel != null && cancel.IsCanceled)
                return;
            if (!IsHardwareDetected) {
                callback.OnAuthenticationError (FingerprintErrorHwUnavailable, new Java.Lang.String ("Fingerprint hardware not available."));
                return;
            }
            if (!HasEnrolledFingerprints) {
                callback.OnAuthenticationError (FingerprintErrorNoFingerprints, new Java.Lang.String ("No fingerprints enrolled."));
                return;
            }
            var thread = handler ?? new Handler (Looper.MainLooper);
            Android.Hardware.Fingerprints.FingerprintManager.Listen (enrolled => {
                if (enrolled)
                    thread.Post (() => callback.OnAuthenticationSucceeded (new AuthenticationResult (crypto)));
                else
                    thread.Post (callback.OnAuthenticationFailed);
                return enrolled;
            }, () => cancel != null && cancel.IsCanceled);
        }

        /// <summary>The cipher, signature or MAC an authentication unlocks.</summary>
        public class CryptoObject : Java.Lang.Object
        {
            public CryptoObject (Javax.Crypto.Cipher cipher)
            {
                Cipher = cipher;
            }

            public CryptoObject (Java.Security.Signature signature)
            {
                Signature = signature;
            }

            public CryptoObject (Javax.Crypto.Mac mac)
            {
                Mac = mac;
            }

            public Javax.Crypto.Cipher Cipher { get; }

            public Java.Security.Signature Signature { get; }

            public Javax.Crypto.Mac Mac { get; }
        }

        public class AuthenticationResult : Java.Lang.Object
        {
            public AuthenticationResult (CryptoObject crypto)
            {
                CryptoObject = crypto;
            }

            public CryptoObject CryptoObject { get; }
        }

        public abstract class AuthenticationCallback : Java.Lang.Object
        {
            public virtual void OnAuthenticationError (int errMsgId, Java.Lang.ICharSequence errString) { }

            public virtual void OnAuthenticationHelp (int helpMsgId, Java.Lang.ICharSequence helpString) { }

            public virtual void OnAuthenticationSucceeded (AuthenticationResult result) { }

            public virtual void OnAuthenticationFailed () { }
        }
    }
}
