// Stands in for AndroidX.Core.Hardware.Fingerprint.FingerprintManagerCompat (Xamarin.AndroidX.Core):
// fingerprint authentication. Plain stand-in: there is no fingerprint hardware here, so no hardware
// is detected, no fingerprints are enrolled, and Authenticate answers at once with the "hardware
// unavailable" error.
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

        public bool IsHardwareDetected => false;

        public bool HasEnrolledFingerprints => false;

        public void Authenticate (CryptoObject crypto, int flags, AndroidX.Core.OS.CancellationSignal cancel, AuthenticationCallback callback, Handler handler)
        {
            if (callback == null)
                throw new ArgumentNullException (nameof (callback));
            if (cancel != null && cancel.IsCanceled)
                return;
            callback.OnAuthenticationError (FingerprintErrorHwUnavailable, new Java.Lang.String ("Fingerprint hardware not available."));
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
