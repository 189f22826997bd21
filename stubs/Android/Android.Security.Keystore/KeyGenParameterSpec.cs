// Stands in for Mono.Android's Android.Security.Keystore: KeyGenParameterSpec, KeyProperties,
// KeyStorePurpose and KeyPermanentlyInvalidatedException (how keys in the Android key store are made).
using System;
using Android.Runtime;

namespace Android.Security.Keystore
{
    [Flags]
    public enum KeyStorePurpose
    {
        Encrypt = 1,
        Decrypt = 2,
        Sign = 4,
        Verify = 8,
        WrapKey = 32,
    }

    [Register ("android/security/keystore/KeyProperties", DoNotGenerateAcw = true)]
    public abstract class KeyProperties : Java.Lang.Object
    {
        public const string KeyAlgorithmAes = "AES";
        public const string KeyAlgorithmRsa = "RSA";
        public const string KeyAlgorithmEc = "EC";
        public const string KeyAlgorithmHmacSha256 = "HmacSHA256";
        public const string BlockModeCbc = "CBC";
        public const string BlockModeEcb = "ECB";
        public const string BlockModeGcm = "GCM";
        public const string BlockModeCtr = "CTR";
        public const string EncryptionPaddingNone = "NoPadding";
        public const string EncryptionPaddingPkcs7 = "PKCS7Padding";
        public const string EncryptionPaddingRsaPkcs1 = "PKCS1Padding";
        public const string EncryptionPaddingRsaOaep = "OAEPPadding";
        public const string DigestSha256 = "SHA-256";
        public const string DigestSha512 = "SHA-512";
    }

    [Register ("android/security/keystore/KeyGenParameterSpec", DoNotGenerateAcw = true)]
    public sealed class KeyGenParameterSpec : Java.Lang.Object, Java.Security.Spec.IAlgorithmParameterSpec
    {
        KeyGenParameterSpec (string alias, KeyStorePurpose purposes)
        {
            KeystoreAlias = alias;
            Purposes = purposes;
        }

        public string KeystoreAlias { get; }
        public KeyStorePurpose Purposes { get; }
        public int KeySize { get; private set; } = -1;
        public string[] GetBlockModes () => blockModes;
        public string[] GetEncryptionPaddings () => paddings;
        public bool IsUserAuthenticationRequired { get; private set; }
        string[] blockModes = new string [0];
        string[] paddings = new string [0];

        [Register ("android/security/keystore/KeyGenParameterSpec$Builder", DoNotGenerateAcw = true)]
        public sealed class Builder : Java.Lang.Object
        {
            readonly KeyGenParameterSpec spec;

            public Builder (string keystoreAlias, [GeneratedEnum] KeyStorePurpose purposes)
            {
                spec = new KeyGenParameterSpec (keystoreAlias, purposes);
            }

            public Builder SetBlockModes (params string[] blockModes) { spec.blockModes = blockModes; return this; }
            public Builder SetEncryptionPaddings (params string[] paddings) { spec.paddings = paddings; return this; }
            public Builder SetKeySize (int keySize) { spec.KeySize = keySize; return this; }
            public Builder SetUserAuthenticationRequired (bool required) { spec.IsUserAuthenticationRequired = required; return this; }
            /// <summary>
            /// The digests here, and the randomized-encryption flag on the next line, are dropped,
            /// while Android keeps both in the built spec.
            /// </summary>
            public Builder SetDigests (params string[] digests) => this;
            public Builder SetRandomizedEncryptionRequired (bool required) => this;
            /// <summary>
            /// Returns the builder's own spec, so later setter calls still change it and repeated
            /// Build calls share one object, while Android makes a new spec each time.
            /// </summary>
            public KeyGenParameterSpec Build () => spec;
        }
    }

    [Register ("android/security/keystore/KeyPermanentlyInvalidatedException", DoNotGenerateAcw = true)]
    public class KeyPermanentlyInvalidatedException : Java.Security.InvalidKeyException
    {
        public KeyPermanentlyInvalidatedException () { }
        public KeyPermanentlyInvalidatedException (string message) : base (message) { }
    }
}
