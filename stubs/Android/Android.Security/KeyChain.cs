// Stands in for Mono.Android's Android.Security.KeyChain, IKeyChainAliasCallback and
// KeyPairGeneratorSpec (the system's client certificates). The device's one client certificate is
// the PKCS#12 file the host names in ANDROID_KEYCHAIN_PKCS12 (its password in
// ANDROID_KEYCHAIN_PASSWORD): choosing a certificate picks it (the alias is the file's name), and
// its certificate authorities count as installed by the user (AndroidCAStore lists them). Without
// the setting no certificate is installed: choosing one answers with no alias, and look-ups find
// nothing. It makes no certificate itself.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Android.App;
using Android.Content;
using Android.Runtime;

namespace Android.Security
{
    [Register ("android/security/KeyChainAliasCallback", "", "Android.Security.IKeyChainAliasCallbackInvoker")]
    public interface IKeyChainAliasCallback : IJavaObject
    {
        void Alias (string alias);
    }

    [Register ("android/security/KeyChain", DoNotGenerateAcw = true)]
    public sealed class KeyChain : Java.Lang.Object
    {
        public static void ChoosePrivateKeyAlias (Activity activity, IKeyChainAliasCallback response, string[] keyTypes, Java.Security.IPrincipal[] issuers, string host, int port, string alias)
        {
            // Answers at once, before returning and with no dialog, unlike Android, which lets the
            // user pick a certificate and calls back later.
            response?.Alias (InstalledAlias);
        }

        public static void ChoosePrivateKeyAlias (Activity activity, IKeyChainAliasCallback response, string[] keyTypes, Java.Security.IPrincipal[] issuers, Android.Net.Uri uri, string alias)
        {
            response?.Alias (InstalledAlias);
        }

        /// <summary>The installed certificate first, then the rest of its chain.</summary>
        public static Java.Security.Cert.X509Certificate[] GetCertificateChain (Context context, string alias)
        {
            var certificates = alias != null && alias == InstalledAlias ? Load () : null;
            if (certificates == null)
                return null;
            return certificates.OrderBy (c => c.HasPrivateKey ? 0 : 1).Select (c => new Java.Security.Cert.X509Certificate (c)).ToArray ();
        }

        public static Java.Security.IPrivateKey GetPrivateKey (Context context, string alias)
        {
            // Only an RSA key comes back; a certificate whose key is of another type gives null
            // here, where Android returns that key.
            var rsa = alias != null && alias == InstalledAlias ? Load ()?.FirstOrDefault (c => c.HasPrivateKey)?.GetRSAPrivateKey () : null;
            return rsa == null ? null : new Java.Security.RsaKey (rsa, true);
        }

        /// <summary>The certificate authorities of the installed PKCS#12 (a self-signed certificate is its own), which Android trusts as the user's.</summary>
        internal static X509Certificate2[] UserCaCertificates ()
        {
            return Load ()?.Where (c => c.SubjectName.RawData.AsSpan ().SequenceEqual (c.IssuerName.RawData) || c.Extensions.OfType<X509BasicConstraintsExtension> ().Any (b => b.CertificateAuthority)).ToArray () ?? new X509Certificate2[0];
        }

        static string InstalledAlias {
            get {
                string file = System.Environment.GetEnvironmentVariable ("ANDROID_KEYCHAIN_PKCS12");
                return string.IsNullOrEmpty (file) || !File.Exists (file) ? null : Path.GetFileNameWithoutExtension (file);
            }
        }

        static X509Certificate2Collection Load ()
        {
            string file = System.Environment.GetEnvironmentVariable ("ANDROID_KEYCHAIN_PKCS12");
            if (string.IsNullOrEmpty (file) || !File.Exists (file))
                return null;
            try {
                return X509CertificateLoader.LoadPkcs12Collection (File.ReadAllBytes (file), System.Environment.GetEnvironmentVariable ("ANDROID_KEYCHAIN_PASSWORD"), X509KeyStorageFlags.Exportable);
            } catch (CryptographicException) {
                return null;
            }
        }

        public static Intent CreateInstallIntent () => new Intent ("android.credentials.INSTALL");
    }

    [Register ("android/security/KeyPairGeneratorSpec", DoNotGenerateAcw = true)]
    public sealed class KeyPairGeneratorSpec : Java.Lang.Object, Java.Security.Spec.IAlgorithmParameterSpec
    {
        KeyPairGeneratorSpec ()
        {
        }

        public string KeystoreAlias { get; private set; }
        public int KeySize { get; private set; }
        public string KeyType { get; private set; }
        public Javax.Security.Auth.X500.X500Principal SubjectDN { get; private set; }
        public Java.Math.BigInteger SerialNumber { get; private set; }
        public Java.Util.Date StartDate { get; private set; }
        public Java.Util.Date EndDate { get; private set; }

        [Register ("android/security/KeyPairGeneratorSpec$Builder", DoNotGenerateAcw = true)]
        public sealed class Builder : Java.Lang.Object
        {
            readonly KeyPairGeneratorSpec spec = new KeyPairGeneratorSpec ();

            public Builder (Context context) { }

            public Builder SetAlias (string alias) { spec.KeystoreAlias = alias; return this; }
            public Builder SetKeySize (int keySize) { spec.KeySize = keySize; return this; }
            public Builder SetKeyType (string keyType) { spec.KeyType = keyType; return this; }
            public Builder SetSubject (Javax.Security.Auth.X500.X500Principal subject) { spec.SubjectDN = subject; return this; }
            public Builder SetSerialNumber (Java.Math.BigInteger serialNumber) { spec.SerialNumber = serialNumber; return this; }
            public Builder SetStartDate (Java.Util.Date startDate) { spec.StartDate = startDate; return this; }
            public Builder SetEndDate (Java.Util.Date endDate) { spec.EndDate = endDate; return this; }
            /// <summary>
            /// Every call hands back the same spec, unchecked, so setters called afterwards still
            /// change it; Android builds a new spec each time and throws when the alias, subject,
            /// serial number or dates are missing.
            /// </summary>
            public KeyPairGeneratorSpec Build () => spec;
        }
    }
}
