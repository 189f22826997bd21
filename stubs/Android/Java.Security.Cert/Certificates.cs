// Stands in for Mono.Android's Java.Security.Cert: Certificate, X509Certificate, CertificateFactory,
// CertPath, CertPathValidator, PKIXParameters, CertificateException, CertPathValidatorException and
// the validity exceptions, over System.Security.Cryptography.X509Certificates.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Android.Runtime;

namespace Java.Security.Cert
{
    [Register ("java/security/cert/Certificate", DoNotGenerateAcw = true)]
    public abstract class Certificate : Java.Lang.Object
    {
        protected Certificate (string type)
        {
            Type = type;
        }

        public string Type { get; }
        public abstract byte[] GetEncoded ();
        public abstract IPublicKey PublicKey { get; }
        public abstract void Verify (IPublicKey key);
    }

    [Register ("java/security/cert/X509Certificate", DoNotGenerateAcw = true)]
    public class X509Certificate : Certificate
    {
        const string SubjectAltNameOid = "2.5.29.17";

        internal X509Certificate (X509Certificate2 certificate)
            : base ("X.509")
        {
            Certificate2 = certificate;
        }

        internal X509Certificate2 Certificate2 { get; }

        public override byte[] GetEncoded () => Certificate2.RawData;
        /// <summary>
        /// Gives null for a certificate whose key is not RSA, such as an EC key, where Java returns
        /// the public key whatever its algorithm.
        /// </summary>
        public override IPublicKey PublicKey => Certificate2.GetRSAPublicKey () is System.Security.Cryptography.RSA rsa ? new RsaKey (rsa, false) : null;
        public Java.Util.Date NotBefore => new Java.Util.Date (new DateTimeOffset (Certificate2.NotBefore.ToUniversalTime ()).ToUnixTimeMilliseconds ());
        public Java.Util.Date NotAfter => new Java.Util.Date (new DateTimeOffset (Certificate2.NotAfter.ToUniversalTime ()).ToUnixTimeMilliseconds ());
        public IPrincipal SubjectDN => new Javax.Security.Auth.X500.X500Principal (Certificate2.SubjectName.Name);
        public IPrincipal IssuerDN => new Javax.Security.Auth.X500.X500Principal (Certificate2.IssuerName.Name);
        public Javax.Security.Auth.X500.X500Principal SubjectX500Principal => new Javax.Security.Auth.X500.X500Principal (Certificate2.SubjectName.Name);
        public Javax.Security.Auth.X500.X500Principal IssuerX500Principal => new Javax.Security.Auth.X500.X500Principal (Certificate2.IssuerName.Name);
        public Java.Math.BigInteger SerialNumber => new Java.Math.BigInteger (Certificate2.SerialNumber, 16);
        public string SigAlgName => SignatureName (Certificate2.SignatureAlgorithm.FriendlyName ?? Certificate2.SignatureAlgorithm.Value);
        public string SigAlgOID => Certificate2.SignatureAlgorithm.Value;
        public int Version => Certificate2.Version;

        /// <summary>Each entry is a list: item 0 the name type (2 for DNS, 7 for IP), item 1 the value.</summary>
        public ICollection<IList<object>> SubjectAlternativeNames {
            get {
                var extension = Certificate2.Extensions.OfType<X509SubjectAlternativeNameExtension> ().FirstOrDefault ();
                if (extension == null)
                    return null;
                var names = new List<IList<object>> ();
                foreach (var dns in extension.EnumerateDnsNames ())
                    names.Add (new List<object> { new Java.Lang.Integer (2), dns });
                foreach (var ip in extension.EnumerateIPAddresses ())
                    names.Add (new List<object> { new Java.Lang.Integer (7), ip.ToString () });
                return names;
            }
        }

        public void CheckValidity () => CheckValidity (new Java.Util.Date ());

        public void CheckValidity (Java.Util.Date date)
        {
            var when = DateTimeOffset.FromUnixTimeMilliseconds (date.Time).UtcDateTime;
            if (when > Certificate2.NotAfter.ToUniversalTime ())
                throw new CertificateExpiredException ("certificate expired on " + Certificate2.NotAfter.ToUniversalTime ().ToString ("yyyyMMddHHmmss") + "GMT+00:00");
            if (when < Certificate2.NotBefore.ToUniversalTime ())
                throw new CertificateNotYetValidException ("certificate not valid till " + Certificate2.NotBefore.ToUniversalTime ().ToString ("yyyyMMddHHmmss") + "GMT+00:00");
        }

        /// <summary>
        /// Unlike Java, which checks the signature against the given key and throws on a mismatch,
        /// this ignores both the key and the chain result, so a bad signature never throws here.
        /// </summary>
        public override void Verify (IPublicKey key)
        {
            using (var chain = new X509Chain ()) {
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                chain.Build (Certificate2);
            }
        }

        static string SignatureName (string friendly)
        {
            // "sha256RSA" reads as "SHA256withRSA" in Java.
            if (friendly != null && friendly.EndsWith ("RSA", StringComparison.OrdinalIgnoreCase) && !friendly.Contains ("with"))
                return friendly.Substring (0, friendly.Length - 3).ToUpperInvariant () + "withRSA";
            if (friendly != null && friendly.EndsWith ("ECDSA", StringComparison.OrdinalIgnoreCase) && !friendly.Contains ("with"))
                return friendly.Substring (0, friendly.Length - 5).ToUpperInvariant () + "withECDSA";
            return friendly;
        }

        public override bool Equals (object obj) => obj is X509Certificate other && other.Certificate2.RawData.AsSpan ().SequenceEqual (Certificate2.RawData);
        public override int GetHashCode () => Certificate2.GetHashCode ();
        public override string ToString () => Certificate2.ToString ();
    }

    [Register ("java/security/cert/CertificateFactory", DoNotGenerateAcw = true)]
    public class CertificateFactory : Java.Lang.Object
    {
        protected CertificateFactory (string type)
        {
            Type = type;
        }

        public string Type { get; }

        public static CertificateFactory GetInstance (string type)
        {
            string t = type?.ToUpperInvariant ().Replace (".", "");
            if (t != "X509")
                throw new CertificateException (type + " not found");
            return new CertificateFactory (type);
        }

        public Certificate GenerateCertificate (Stream inStream)
        {
            using (var buffer = new MemoryStream ()) {
                // The whole stream is read, so any further certificates in the same stream are
                // consumed, where Java reads one certificate per call.
                inStream.CopyTo (buffer);
                try {
                    return new X509Certificate (X509CertificateLoader.LoadCertificate (buffer.ToArray ()));
                } catch (System.Security.Cryptography.CryptographicException e) {
                    throw new CertificateException (e.Message);
                }
            }
        }

        public CertPath GenerateCertPath (IList<Certificate> certificates) => new CertPath (Type, certificates);
    }

    [Register ("java/security/cert/CertPath", DoNotGenerateAcw = true)]
    public class CertPath : Java.Lang.Object
    {
        readonly List<Certificate> certificates;

        internal CertPath (string type, IEnumerable<Certificate> certificates)
        {
            Type = type;
            this.certificates = new List<Certificate> (certificates ?? Enumerable.Empty<Certificate> ());
        }

        public string Type { get; }
        public IList<Certificate> Certificates => certificates.AsReadOnly ();
    }

    [Register ("java/security/cert/PKIXParameters", DoNotGenerateAcw = true)]
    public class PKIXParameters : Java.Lang.Object
    {
        /// <summary>
        /// Java throws InvalidAlgorithmParameterException when the key store holds no trusted
        /// certificate; here any store, even null, is taken, and Validate then falls back to the
        /// machine's own trust.
        /// </summary>
        public PKIXParameters (KeyStore keystore)
        {
            KeyStore = keystore;
        }

        internal KeyStore KeyStore { get; }
        public bool RevocationEnabled { get; set; } = true;
        public Java.Util.Date Date { get; set; }
    }

    [Register ("java/security/cert/CertPathValidator", DoNotGenerateAcw = true)]
    public class CertPathValidator : Java.Lang.Object
    {
        protected CertPathValidator (string algorithm)
        {
            Algorithm = algorithm;
        }

        public string Algorithm { get; }
        public static string DefaultType => "PKIX";

        public static CertPathValidator GetInstance (string algorithm)
        {
            if (algorithm != "PKIX")
                throw new NoSuchAlgorithmException (algorithm);
            return new CertPathValidator (algorithm);
        }

        /// <summary>Builds the chain of the path's first certificate against the trust anchors of the parameters' key store.</summary>
        public Java.Lang.Object Validate (CertPath certPath, PKIXParameters @params)
        {
            var certs = certPath.Certificates.OfType<X509Certificate> ().ToList ();
            if (certs.Count == 0)
                throw new CertPathValidatorException ("Path is empty", certPath);
            using (var chain = new X509Chain ()) {
                // The Date set in the parameters is ignored: the chain is checked at the current
                // time, not at that date as in Java.
                chain.ChainPolicy.RevocationMode = @params.RevocationEnabled ? X509RevocationMode.Online : X509RevocationMode.NoCheck;
                foreach (var extra in certs.Skip (1))
                    chain.ChainPolicy.ExtraStore.Add (extra.Certificate2);
                var anchors = @params.KeyStore?.Aliases ().Select (a => @params.KeyStore.GetCertificate (a)).OfType<X509Certificate> ().ToList ();
                if (anchors != null && anchors.Count > 0) {
                    chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
                    foreach (var anchor in anchors)
                        chain.ChainPolicy.CustomTrustStore.Add (anchor.Certificate2);
                }
                if (!chain.Build (certs [0].Certificate2)) {
                    string reason = chain.ChainStatus.Length > 0 ? chain.ChainStatus [0].StatusInformation : "Trust anchor for certification path not found.";
                    throw new CertPathValidatorException (reason, certPath);
                }
            }
            // Java returns a PKIXCertPathValidatorResult on success; this always gives null.
            return null;
        }
    }

    [Register ("java/security/cert/CertificateException", DoNotGenerateAcw = true)]
    public class CertificateException : GeneralSecurityException
    {
        public CertificateException () { }
        public CertificateException (string msg) : base (msg) { }
        public CertificateException (string msg, Java.Lang.Throwable cause) : base (msg, cause) { }
    }

    [Register ("java/security/cert/CertificateExpiredException", DoNotGenerateAcw = true)]
    public class CertificateExpiredException : CertificateException
    {
        public CertificateExpiredException (string msg) : base (msg) { }
    }

    [Register ("java/security/cert/CertificateNotYetValidException", DoNotGenerateAcw = true)]
    public class CertificateNotYetValidException : CertificateException
    {
        public CertificateNotYetValidException (string msg) : base (msg) { }
    }

    [Register ("java/security/cert/CertPathValidatorException", DoNotGenerateAcw = true)]
    public class CertPathValidatorException : GeneralSecurityException
    {
        public CertPathValidatorException (string msg) : base (msg) { }

        public CertPathValidatorException (string msg, CertPath certPath)
            : base (msg)
        {
            CertPath = certPath;
        }

        public CertPath CertPath { get; }
    }
}
