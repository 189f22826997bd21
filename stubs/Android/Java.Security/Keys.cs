// Stands in for Mono.Android's Java.Security key types: IKey, IPublicKey, IPrivateKey, KeyPair,
// IPrincipal, Java.Security.Spec.IAlgorithmParameterSpec and Javax.Crypto.ISecretKey, backed by
// System.Security.Cryptography keys.
using System;
using System.Security.Cryptography;
using Android.Runtime;

namespace Java.Security
{
    [Register ("java/security/Key", "", "Java.Security.IKeyInvoker")]
    public interface IKey : Java.IO.ISerializable
    {
        string Algorithm { get; }
        string Format { get; }
        byte[] GetEncoded ();
    }

    [Register ("java/security/PublicKey", "", "Java.Security.IPublicKeyInvoker")]
    public interface IPublicKey : IKey
    {
    }

    [Register ("java/security/PrivateKey", "", "Java.Security.IPrivateKeyInvoker")]
    public interface IPrivateKey : IKey
    {
    }

    [Register ("java/security/Principal", "", "Java.Security.IPrincipalInvoker")]
    public interface IPrincipal : IJavaObject
    {
        string Name { get; }
    }

    [Register ("java/security/KeyPair", DoNotGenerateAcw = true)]
    public sealed class KeyPair : Java.Lang.Object
    {
        public KeyPair (IPublicKey publicKey, IPrivateKey privateKey)
        {
            Public = publicKey;
            Private = privateKey;
        }

        public IPublicKey Public { get; }
        public IPrivateKey Private { get; }
    }

    /// <summary>An RSA key (public or private half) over System.Security.Cryptography.RSA.</summary>
    internal sealed class RsaKey : Java.Lang.Object, IPublicKey, IPrivateKey
    {
        /// <summary>
        /// Both halves share one class, so a public key also passes as IPrivateKey, unlike Java's
        /// distinct key types; only IsPrivate tells them apart.
        /// </summary>
        public RsaKey (RSA rsa, bool isPrivate)
        {
            Rsa = rsa;
            IsPrivate = isPrivate;
        }

        public RSA Rsa { get; }
        public bool IsPrivate { get; }
        public string Algorithm => "RSA";
        public string Format => IsPrivate ? "PKCS#8" : "X.509";
        public byte[] GetEncoded () => IsPrivate ? Rsa.ExportPkcs8PrivateKey () : Rsa.ExportSubjectPublicKeyInfo ();
    }
}

namespace Java.Security.Spec
{
    [Register ("java/security/spec/AlgorithmParameterSpec", "", "Java.Security.Spec.IAlgorithmParameterSpecInvoker")]
    public interface IAlgorithmParameterSpec : IJavaObject
    {
    }
}

namespace Javax.Crypto
{
    [Register ("javax/crypto/SecretKey", "", "Javax.Crypto.ISecretKeyInvoker")]
    public interface ISecretKey : Java.Security.IKey
    {
    }
}
