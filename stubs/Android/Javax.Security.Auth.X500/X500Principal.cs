// Stands in for Mono.Android's Javax.Security.Auth.X500.X500Principal (an X.500 distinguished name).
using Android.Runtime;

namespace Javax.Security.Auth.X500
{
    [Register ("javax/security/auth/x500/X500Principal", DoNotGenerateAcw = true)]
    public sealed class X500Principal : Java.Lang.Object, Java.Security.IPrincipal
    {
        public X500Principal (string name)
        {
            Name = name;
        }

        public string Name { get; }
        /// <summary>
        /// Ignores the format, unlike Java, which renders RFC 1779, RFC 2253 or canonical form.
        /// </summary>
        public string GetName (string format) => Name;
        public byte[] GetEncoded () => new System.Security.Cryptography.X509Certificates.X500DistinguishedName (Name).RawData;
        public override string ToString () => Name;
        public override bool Equals (object obj) => obj is X500Principal other && other.Name == Name;
        public override int GetHashCode () => Name.GetHashCode ();
    }
}
