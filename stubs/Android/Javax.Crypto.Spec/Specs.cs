// Stands in for Mono.Android's Javax.Crypto.Spec: SecretKeySpec and IvParameterSpec.
using System;
using Android.Runtime;

namespace Javax.Crypto.Spec
{
    [Register ("javax/crypto/spec/SecretKeySpec", DoNotGenerateAcw = true)]
    public class SecretKeySpec : Java.Lang.Object, ISecretKey, Java.Security.Spec.IKeySpec
    {
        readonly byte[] key;

        /// <summary>
        /// A null key throws NullReferenceException here, and an empty key or null algorithm is
        /// accepted; Java throws IllegalArgumentException for all three.
        /// </summary>
        public SecretKeySpec (byte[] key, string algorithm)
        {
            this.key = (byte[]) key.Clone ();
            Algorithm = algorithm;
        }

        public SecretKeySpec (byte[] key, int offset, int len, string algorithm)
        {
            this.key = new byte [len];
            Array.Copy (key, offset, this.key, 0, len);
            Algorithm = algorithm;
        }

        public string Algorithm { get; }
        public string Format => "RAW";
        public byte[] GetEncoded () => (byte[]) key.Clone ();
    }

    [Register ("javax/crypto/spec/IvParameterSpec", DoNotGenerateAcw = true)]
    public class IvParameterSpec : Java.Lang.Object, Java.Security.Spec.IAlgorithmParameterSpec
    {
        readonly byte[] iv;

        public IvParameterSpec (byte[] iv)
        {
            this.iv = (byte[]) iv.Clone ();
        }

        public IvParameterSpec (byte[] iv, int offset, int len)
        {
            this.iv = new byte [len];
            Array.Copy (iv, offset, this.iv, 0, len);
        }

        public byte[] GetIV () => (byte[]) iv.Clone ();
    }
}

namespace Java.Security.Spec
{
    [Register ("java/security/spec/KeySpec", "", "Java.Security.Spec.IKeySpecInvoker")]
    public interface IKeySpec : IJavaObject
    {
    }
}
