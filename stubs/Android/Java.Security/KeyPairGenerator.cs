// Stands in for Mono.Android's Java.Security.KeyPairGenerator (makes RSA key pairs); with the
// "AndroidKeyStore" provider the pair is kept there under the spec's alias.
using System;
using System.Security.Cryptography;
using Android.Runtime;
using Java.Security.Spec;

namespace Java.Security
{
    [Register ("java/security/KeyPairGenerator", DoNotGenerateAcw = true)]
    public abstract class KeyPairGenerator : Java.Lang.Object
    {
        protected KeyPairGenerator (string algorithm)
        {
            Algorithm = algorithm;
        }

        public string Algorithm { get; }

        public static KeyPairGenerator GetInstance (string algorithm) => GetInstance (algorithm, null);

        public static KeyPairGenerator GetInstance (string algorithm, string provider)
        {
            if (!string.Equals (algorithm, "RSA", StringComparison.OrdinalIgnoreCase))
                throw new NoSuchAlgorithmException (algorithm);
            // The provider is not checked: an unknown name still gives a generator here, where
            // Java throws NoSuchProviderException.
            return new RsaGenerator (provider);
        }

        public abstract void Initialize (int keysize);
        public abstract void Initialize (IAlgorithmParameterSpec @params);
        public abstract KeyPair GenerateKeyPair ();
        public KeyPair GenKeyPair () => GenerateKeyPair ();

        sealed class RsaGenerator : KeyPairGenerator
        {
            readonly string provider;
            int keySize = 2048;
            string alias;

            public RsaGenerator (string provider)
                : base ("RSA")
            {
                this.provider = provider;
            }

            public override void Initialize (int keysize) => keySize = keysize;

            /// <summary>
            /// A spec of any other type is ignored without error, where Java throws
            /// InvalidAlgorithmParameterException.
            /// </summary>
            public override void Initialize (IAlgorithmParameterSpec @params)
            {
                if (@params is Android.Security.KeyPairGeneratorSpec spec) {
                    alias = spec.KeystoreAlias;
                    if (spec.KeySize > 0)
                        keySize = spec.KeySize;
                } else if (@params is Android.Security.Keystore.KeyGenParameterSpec keySpec) {
                    alias = keySpec.KeystoreAlias;
                    if (keySpec.KeySize > 0)
                        keySize = keySpec.KeySize;
                }
            }

            public override KeyPair GenerateKeyPair ()
            {
                var rsa = RSA.Create (keySize);
                var pair = new KeyPair (new RsaKey (rsa, false), new RsaKey (rsa, true));
                if (provider == "AndroidKeyStore" && alias != null)
                    KeyStore.AndroidKeyStore.SetKey (alias, pair);
                return pair;
            }
        }
    }
}
