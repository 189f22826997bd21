// Stands in for Mono.Android's Android.Security.KeyChain, IKeyChainAliasCallback and
// KeyPairGeneratorSpec (the system's client certificates). The device has no client certificate
// installed: choosing one answers with no alias, and look-ups find nothing.
using System;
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
            response?.Alias (null);
        }

        public static void ChoosePrivateKeyAlias (Activity activity, IKeyChainAliasCallback response, string[] keyTypes, Java.Security.IPrincipal[] issuers, Android.Net.Uri uri, string alias)
        {
            response?.Alias (null);
        }

        public static Java.Security.Cert.X509Certificate[] GetCertificateChain (Context context, string alias) => null;

        public static Java.Security.IPrivateKey GetPrivateKey (Context context, string alias) => null;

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
            public KeyPairGeneratorSpec Build () => spec;
        }
    }
}
