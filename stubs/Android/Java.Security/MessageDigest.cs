// Stands in for Mono.Android's Java.Security.MessageDigest and Signature (hashes and signatures),
// over System.Security.Cryptography.
using System;
using System.IO;
using System.Security.Cryptography;
using Android.Runtime;

namespace Java.Security
{
    [Register ("java/security/MessageDigest", DoNotGenerateAcw = true)]
    public abstract class MessageDigest : Java.Lang.Object
    {
        MemoryStream data = new MemoryStream ();

        protected MessageDigest (string algorithm)
        {
            Algorithm = algorithm;
        }

        public string Algorithm { get; }

        public static MessageDigest GetInstance (string algorithm)
        {
            switch (algorithm?.ToUpperInvariant ().Replace ("-", "")) {
            case "MD5":
            case "SHA1":
            case "SHA":
            case "SHA256":
            case "SHA384":
            case "SHA512":
                return new Hashing (algorithm);
            default:
                throw new NoSuchAlgorithmException (algorithm + " MessageDigest not available");
            }
        }

        public void Update (byte[] input) => data.Write (input, 0, input.Length);
        public void Update (byte[] input, int offset, int len) => data.Write (input, offset, len);
        public void Update (sbyte input) => data.WriteByte ((byte) input);
        public void Reset () => data = new MemoryStream ();

        public byte[] Digest ()
        {
            byte[] hash = Hash (data.ToArray ());
            Reset ();
            return hash;
        }

        public byte[] Digest (byte[] input)
        {
            Update (input);
            return Digest ();
        }

        internal abstract byte[] Hash (byte[] input);

        sealed class Hashing : MessageDigest
        {
            public Hashing (string algorithm) : base (algorithm) { }

            internal override byte[] Hash (byte[] input)
            {
                switch (Algorithm.ToUpperInvariant ().Replace ("-", "")) {
                case "MD5": return MD5.HashData (input);
                case "SHA1":
                case "SHA": return SHA1.HashData (input);
                case "SHA384": return SHA384.HashData (input);
                case "SHA512": return SHA512.HashData (input);
                default: return SHA256.HashData (input);
                }
            }
        }
    }

    [Register ("java/security/Signature", DoNotGenerateAcw = true)]
    public abstract class Signature : Java.Lang.Object
    {
        protected Signature (string algorithm)
        {
            Algorithm = algorithm;
        }

        public string Algorithm { get; }

        /// <summary>"SHA256withRSA" and the like.</summary>
        public static Signature GetInstance (string algorithm)
        {
            string upper = algorithm?.ToUpperInvariant () ?? "";
            // Only names ending in withRSA are accepted; SHA256withECDSA and other signature
            // algorithms Java offers throw NoSuchAlgorithmException here.
            if (!upper.EndsWith ("WITHRSA", StringComparison.Ordinal))
                throw new NoSuchAlgorithmException (algorithm + " Signature not available");
            return new RsaSignature (algorithm);
        }

        public abstract void InitSign (IPrivateKey privateKey);
        public abstract void InitVerify (IPublicKey publicKey);
        public abstract void Update (byte[] data);
        public abstract byte[] Sign ();
        public abstract bool Verify (byte[] signature);

        sealed class RsaSignature : Signature
        {
            MemoryStream data = new MemoryStream ();
            RSA key;

            public RsaSignature (string algorithm) : base (algorithm) { }

            HashAlgorithmName HashName {
                get {
                    string hash = Algorithm.Substring (0, Algorithm.Length - "withRSA".Length).ToUpperInvariant ().Replace ("-", "");
                    // A hash not listed, such as SHA224 or NONE, falls back to SHA-256 here, where
                    // Java uses that hash or signs the data unhashed.
                    switch (hash) {
                    case "SHA1": return HashAlgorithmName.SHA1;
                    case "SHA384": return HashAlgorithmName.SHA384;
                    case "SHA512": return HashAlgorithmName.SHA512;
                    case "MD5": return HashAlgorithmName.MD5;
                    default: return HashAlgorithmName.SHA256;
                    }
                }
            }

            public override void InitSign (IPrivateKey privateKey)
            {
                key = (privateKey as RsaKey)?.Rsa ?? throw new InvalidKeyException ("Unsupported key");
                data = new MemoryStream ();
            }

            public override void InitVerify (IPublicKey publicKey)
            {
                key = (publicKey as RsaKey)?.Rsa ?? throw new InvalidKeyException ("Unsupported key");
                data = new MemoryStream ();
            }

            public override void Update (byte[] bytes) => data.Write (bytes, 0, bytes.Length);

            public override byte[] Sign ()
            {
                if (key == null)
                    throw new SignatureException ("object not initialized for signing");
                byte[] result = key.SignData (data.ToArray (), HashName, RSASignaturePadding.Pkcs1);
                data = new MemoryStream ();
                return result;
            }

            public override bool Verify (byte[] signature)
            {
                if (key == null)
                    throw new SignatureException ("object not initialized for verification");
                bool ok = key.VerifyData (data.ToArray (), signature, HashName, RSASignaturePadding.Pkcs1);
                data = new MemoryStream ();
                return ok;
            }
        }
    }
}
