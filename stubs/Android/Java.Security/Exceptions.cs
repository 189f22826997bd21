// Stands in for Mono.Android's Java.Security exceptions: GeneralSecurityException,
// NoSuchAlgorithmException, InvalidKeyException, InvalidAlgorithmParameterException, KeyStoreException.
using Android.Runtime;

namespace Java.Security
{
    [Register ("java/security/GeneralSecurityException", DoNotGenerateAcw = true)]
    public class GeneralSecurityException : Java.Lang.Exception
    {
        public GeneralSecurityException () { }
        public GeneralSecurityException (string msg) : base (msg) { }
        public GeneralSecurityException (string msg, Java.Lang.Throwable cause) : base (msg, cause) { }
    }

    /// <summary>
    /// Unlike Java, these subclasses have no constructor taking a cause.
    /// </summary>
    [Register ("java/security/NoSuchAlgorithmException", DoNotGenerateAcw = true)]
    public class NoSuchAlgorithmException : GeneralSecurityException
    {
        public NoSuchAlgorithmException () { }
        public NoSuchAlgorithmException (string msg) : base (msg) { }
    }

    [Register ("java/security/InvalidKeyException", DoNotGenerateAcw = true)]
    public class InvalidKeyException : GeneralSecurityException
    {
        public InvalidKeyException () { }
        public InvalidKeyException (string msg) : base (msg) { }
    }

    [Register ("java/security/InvalidAlgorithmParameterException", DoNotGenerateAcw = true)]
    public class InvalidAlgorithmParameterException : GeneralSecurityException
    {
        public InvalidAlgorithmParameterException () { }
        public InvalidAlgorithmParameterException (string msg) : base (msg) { }
    }

    [Register ("java/security/KeyStoreException", DoNotGenerateAcw = true)]
    public class KeyStoreException : GeneralSecurityException
    {
        public KeyStoreException () { }
        public KeyStoreException (string msg) : base (msg) { }
    }

    [Register ("java/security/SignatureException", DoNotGenerateAcw = true)]
    public class SignatureException : GeneralSecurityException
    {
        public SignatureException () { }
        public SignatureException (string msg) : base (msg) { }
    }
}

