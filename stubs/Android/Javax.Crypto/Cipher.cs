// Stands in for Mono.Android's Javax.Crypto.Cipher and CipherMode (encryption), over
// System.Security.Cryptography: "AES/CBC/PKCS7Padding" (or PKCS5Padding), "AES/CBC/NoPadding",
// "AES/ECB/…" and "RSA/ECB/PKCS1Padding".
using System;
using System.IO;
using System.Security.Cryptography;
using Android.Runtime;
using Java.Security;
using Java.Security.Spec;
using Javax.Crypto.Spec;

namespace Javax.Crypto
{
    public enum CipherMode
    {
        EncryptMode = 1,
        DecryptMode = 2,
        WrapMode = 3,
        UnwrapMode = 4,
    }

    [Register ("javax/crypto/Cipher", DoNotGenerateAcw = true)]
    public class Cipher : Java.Lang.Object
    {
        readonly string algorithm, mode, padding;
        CipherMode opmode;
        IKey key;
        byte[] iv;
        MemoryStream pending = new MemoryStream ();

        protected Cipher (string transformation)
        {
            Algorithm = transformation;
            string[] parts = transformation.Split ('/');
            algorithm = parts [0].ToUpperInvariant ();
            mode = parts.Length > 1 ? parts [1].ToUpperInvariant () : (algorithm == "AES" ? "ECB" : "ECB");
            padding = parts.Length > 2 ? parts [2].ToUpperInvariant () : "PKCS5PADDING";
        }

        public string Algorithm { get; }
        public int BlockSize => algorithm == "AES" ? 16 : 0;

        public static Cipher GetInstance (string transformation)
        {
            if (transformation == null)
                throw new Java.Lang.NullPointerException ();
            string alg = transformation.Split ('/') [0].ToUpperInvariant ();
            // Only the algorithm is checked, so any mode other than CBC, including GCM or CTR,
            // runs as ECB in DoFinal.
            if (alg != "AES" && alg != "RSA")
                throw new NoSuchAlgorithmException ("Cannot find any provider supporting " + transformation);
            return new Cipher (transformation);
        }

        /// <summary>
        /// The provider is ignored here; Java throws NoSuchProviderException for an unknown one.
        /// </summary>
        public static Cipher GetInstance (string transformation, string provider) => GetInstance (transformation);

        public byte[] GetIV () => iv == null ? null : (byte[]) iv.Clone ();

        public void Init (CipherMode opmode, IKey key) => Init (opmode, key, (IAlgorithmParameterSpec) null);

        public void Init (CipherMode opmode, IKey key, IAlgorithmParameterSpec @params)
        {
            if (key == null)
                throw new InvalidKeyException ("key == null");
            this.opmode = opmode;
            this.key = key;
            pending = new MemoryStream ();
            if (algorithm == "AES") {
                if (!(key is ISecretKey))
                    throw new InvalidKeyException ("Unsupported key: " + key.Algorithm);
                if (@params is IvParameterSpec spec)
                    iv = spec.GetIV ();
                else if (mode == "CBC") {
                    if (opmode == CipherMode.DecryptMode || opmode == CipherMode.UnwrapMode)
                        throw new InvalidAlgorithmParameterException ("IV must be specified in CBC mode");
                    iv = RandomNumberGenerator.GetBytes (16);
                }
            } else if (!(key is RsaKey)) {
                throw new InvalidKeyException ("Unsupported key: " + key.Algorithm);
            }
        }

        /// <summary>
        /// Everything is buffered and DoFinal returns all output; Java's Update returns each
        /// completed block as input fills it.
        /// </summary>
        public byte[] Update (byte[] input)
        {
            pending.Write (input, 0, input.Length);
            return new byte [0];
        }

        public byte[] DoFinal (byte[] input)
        {
            if (key == null)
                throw new Java.Lang.IllegalStateException ("Cipher not initialized");
            if (input != null)
                pending.Write (input, 0, input.Length);
            byte[] data = pending.ToArray ();
            pending = new MemoryStream ();
            bool encrypt = opmode == CipherMode.EncryptMode || opmode == CipherMode.WrapMode;
            if (algorithm == "RSA") {
                var rsa = ((RsaKey) key).Rsa;
                // The padding part of the transformation is not read for RSA, so OAEP is never
                // used.
                return encrypt ? rsa.Encrypt (data, RSAEncryptionPadding.Pkcs1) : rsa.Decrypt (data, RSAEncryptionPadding.Pkcs1);
            }
            using (var aes = Aes.Create ()) {
                // A key of wrong length fails only here, with CryptographicException; Java's Init
                // rejects it with InvalidKeyException.
                aes.Key = key.GetEncoded ();
                bool noPadding = padding == "NOPADDING";
                if (noPadding && data.Length % 16 != 0)
                    throw new IllegalBlockSizeException ("error:1e00006a:Cipher functions:OPENSSL_internal:DATA_NOT_MULTIPLE_OF_BLOCK_LENGTH");
                var pad = noPadding ? PaddingMode.None : PaddingMode.PKCS7;
                try {
                    if (mode == "CBC")
                        return encrypt ? aes.EncryptCbc (data, iv, pad) : aes.DecryptCbc (data, iv, pad);
                    return encrypt ? aes.EncryptEcb (data, pad) : aes.DecryptEcb (data, pad);
                } catch (CryptographicException e) {
                    throw new BadPaddingException (e.Message);
                }
            }
        }

        public byte[] DoFinal () => DoFinal (null);
    }

    [Register ("javax/crypto/Mac", DoNotGenerateAcw = true)]
    public class Mac : Java.Lang.Object
    {
        readonly string algorithm;
        HMAC hmac;
        MemoryStream data = new MemoryStream ();

        protected Mac (string algorithm)
        {
            this.algorithm = algorithm;
        }

        public string Algorithm => algorithm;

        public static Mac GetInstance (string algorithm)
        {
            switch (algorithm?.ToUpperInvariant ()) {
            case "HMACSHA1":
            case "HMACSHA256":
            case "HMACSHA512":
                return new Mac (algorithm);
            default:
                throw new NoSuchAlgorithmException (algorithm);
            }
        }

        public void Init (IKey key)
        {
            byte[] secret = key.GetEncoded ();
            switch (algorithm.ToUpperInvariant ()) {
            case "HMACSHA1": hmac = new HMACSHA1 (secret); break;
            case "HMACSHA512": hmac = new HMACSHA512 (secret); break;
            default: hmac = new HMACSHA256 (secret); break;
            }
            data = new MemoryStream ();
        }

        /// <summary>
        /// Before Init this buffers silently; Java throws IllegalStateException.
        /// </summary>
        public void Update (byte[] input) => data.Write (input, 0, input.Length);

        public byte[] DoFinal ()
        {
            if (hmac == null)
                throw new Java.Lang.IllegalStateException ("MAC not initialized");
            byte[] result = hmac.ComputeHash (data.ToArray ());
            data = new MemoryStream ();
            return result;
        }

        public byte[] DoFinal (byte[] input)
        {
            Update (input);
            return DoFinal ();
        }
    }

    [Register ("javax/crypto/KeyGenerator", DoNotGenerateAcw = true)]
    public class KeyGenerator : Java.Lang.Object
    {
        readonly string provider;
        int keySize = 256;
        string alias;

        protected KeyGenerator (string algorithm, string provider)
        {
            Algorithm = algorithm;
            this.provider = provider;
        }

        public string Algorithm { get; }

        public static KeyGenerator GetInstance (string algorithm)
        {
            if (!string.Equals (algorithm, "AES", StringComparison.OrdinalIgnoreCase))
                throw new NoSuchAlgorithmException (algorithm);
            return new KeyGenerator (algorithm, null);
        }

        public static KeyGenerator GetInstance (string algorithm, string provider)
        {
            var generator = GetInstance (algorithm);
            return new KeyGenerator (generator.Algorithm, provider);
        }

        /// <summary>
        /// Any size is accepted here; Java's AES generator throws InvalidParameterException for
        /// sizes other than 128, 192 or 256.
        /// </summary>
        public void Init (int keysize) => keySize = keysize;

        public void Init (IAlgorithmParameterSpec @params)
        {
            if (@params is Android.Security.Keystore.KeyGenParameterSpec spec) {
                alias = spec.KeystoreAlias;
                if (spec.KeySize > 0)
                    keySize = spec.KeySize;
            }
        }

        /// <summary>Makes a random key; for the Android key store it is kept there under the spec's alias.</summary>
        public ISecretKey GenerateKey ()
        {
            // The returned key exposes its raw bytes even for the Android key store, whose real
            // keys give null from GetEncoded.
            var key = new SecretKeySpec (RandomNumberGenerator.GetBytes (keySize / 8), Algorithm);
            if (provider == "AndroidKeyStore" && alias != null)
                KeyStore.AndroidKeyStore.SetKey (alias, key);
            return key;
        }
    }

    [Register ("javax/crypto/IllegalBlockSizeException", DoNotGenerateAcw = true)]
    public class IllegalBlockSizeException : GeneralSecurityException
    {
        public IllegalBlockSizeException () { }
        public IllegalBlockSizeException (string msg) : base (msg) { }
    }

    [Register ("javax/crypto/BadPaddingException", DoNotGenerateAcw = true)]
    public class BadPaddingException : GeneralSecurityException
    {
        public BadPaddingException () { }
        public BadPaddingException (string msg) : base (msg) { }
    }
}
