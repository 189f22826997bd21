// Stands in for Mono.Android's Java.Security.KeyStore (a store of keys and certificates). The
// "AndroidKeyStore" keeps its keys as a device does, across starts: a file a key under the host's
// folder (ANDROID_HOST_DIR/keystore/<package>); "AndroidCAStore" holds the
// system's trusted CA certificates (those of this machine) and the user's (those the key chain's
// PKCS#12 brings).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Android.Runtime;

namespace Java.Security
{
    [Register ("java/security/KeyStore", DoNotGenerateAcw = true)]
    public class KeyStore : Java.Lang.Object
    {
        internal static readonly KeyStore AndroidKeyStore = new KeyStore ("AndroidKeyStore");

        readonly Dictionary<string, object> entries = new Dictionary<string, object> ();
        bool loaded;
        string keptIn;

        protected KeyStore (string type)
        {
            Type = type;
        }

        public string Type { get; }

        public static KeyStore GetInstance (string type)
        {
            if (type == "AndroidKeyStore")
                return AndroidKeyStore;
            if (type == "AndroidCAStore" || type == "BKS" || type == "PKCS12" || type == KeyStore.DefaultType)
                return new KeyStore (type);
            throw new KeyStoreException (type + " not found");
        }

        public static string DefaultType => "BKS";

        public void Load (ILoadStoreParameter param)
        {
            LoadCore ();
        }

        [Register ("java/security/KeyStore$LoadStoreParameter", "", "Java.Security.KeyStore/ILoadStoreParameterInvoker")]
        public interface ILoadStoreParameter : IJavaObject
        {
        }

        /// <summary>
        /// The stream and password are ignored, so a PKCS12 or BKS store is not read from them and
        /// stays empty (AndroidCAStore holds just the CA certificates), where Java loads the
        /// entries from the stream.
        /// </summary>
        public void Load (System.IO.Stream stream, char[] password)
        {
            LoadCore ();
        }

        void LoadCore ()
        {
            lock (entries) {
                if (loaded)
                    return;
                loaded = true;
                if (Type != "AndroidCAStore")
                    return;
                try {
                    using (var store = new X509Store (StoreName.Root, StoreLocation.LocalMachine)) {
                        store.Open (OpenFlags.ReadOnly);
                        foreach (var cert in store.Certificates)
                            entries ["system:" + cert.Thumbprint.ToLowerInvariant ()] = new Java.Security.Cert.X509Certificate (cert);
                    }
                } catch (System.Security.Cryptography.CryptographicException) {
                }
                foreach (var cert in Android.Security.KeyChain.UserCaCertificates ())
                    entries ["user:" + cert.Thumbprint.ToLowerInvariant ()] = new Java.Security.Cert.X509Certificate (cert);
            }
        }

        void EnsureLoaded ()
        {
            // The Android key store works here without Load, where Java throws KeyStoreException
            // for any store that was not loaded.
            if (!loaded && this != AndroidKeyStore)
                throw new KeyStoreException ("KeyStore not initialized");
            if (this == AndroidKeyStore)
                ReadKept ();
        }

        /// <summary>The Android key store's keys are those of the host's key folder (read again when the folder changes).</summary>
        void ReadKept ()
        {
            string folder = Android.App.AndroidHost.KeyStoreFolder;
            lock (entries) {
                if (folder == keptIn)
                    return;
                keptIn = folder;
                entries.Clear ();
                if (!Directory.Exists (folder))
                    return;
                foreach (var file in Directory.GetFiles (folder, "*.key")) {
                    string[] kept = File.ReadAllText (file).Split (' ');
                    byte[] bytes = Convert.FromBase64String (kept [2]);
                    string alias = Uri.UnescapeDataString (Path.GetFileNameWithoutExtension (file));
                    if (kept [0] == "secret") {
                        entries [alias] = new Javax.Crypto.Spec.SecretKeySpec (bytes, kept [1]);
                    } else {
                        var rsa = RSA.Create ();
                        rsa.ImportPkcs8PrivateKey (bytes, out _);
                        entries [alias] = new KeyPair (new RsaKey (rsa, false), new RsaKey (rsa, true));
                    }
                }
            }
        }

        static string KeyFile (string alias) => Path.Combine (Android.App.AndroidHost.KeyStoreFolder, Uri.EscapeDataString (alias) + ".key");

        internal void SetKey (string alias, object key)
        {
            if (this == AndroidKeyStore)
                ReadKept ();
            lock (entries) {
                entries [alias] = key;
                if (this != AndroidKeyStore)
                    return;
                string kept = key is KeyPair pair ? "pair RSA " + Convert.ToBase64String (pair.Private.GetEncoded ())
                    : key is Javax.Crypto.ISecretKey secret ? "secret " + secret.Algorithm + " " + Convert.ToBase64String (secret.GetEncoded ())
                    : null;
                if (kept != null) {
                    Directory.CreateDirectory (Android.App.AndroidHost.KeyStoreFolder);
                    string written = KeyFile (alias) + "." + Guid.NewGuid ().ToString ("N");
                    File.WriteAllText (written, kept);
                    File.Move (written, KeyFile (alias), true);
                }
            }
        }

        public bool IsKeyEntry (string alias)
        {
            EnsureLoaded ();
            lock (entries)
                return entries.TryGetValue (alias, out var value) && (value is IKey || value is KeyPair);
        }

        public bool IsCertificateEntry (string alias)
        {
            EnsureLoaded ();
            lock (entries)
                return entries.TryGetValue (alias, out var value) && value is Java.Security.Cert.Certificate;
        }

        public bool ContainsAlias (string alias)
        {
            EnsureLoaded ();
            lock (entries)
                return entries.ContainsKey (alias);
        }

        /// <summary>
        /// The password is ignored; Java's PKCS12 store checks it.
        /// </summary>
        public IKey GetKey (string alias, char[] password)
        {
            EnsureLoaded ();
            lock (entries) {
                if (!entries.TryGetValue (alias, out var value))
                    return null;
                return value is KeyPair pair ? pair.Private : value as IKey;
            }
        }

        public Java.Security.Cert.Certificate GetCertificate (string alias)
        {
            EnsureLoaded ();
            lock (entries)
                return entries.TryGetValue (alias, out var value) ? value as Java.Security.Cert.Certificate : null;
        }

        public void SetCertificateEntry (string alias, Java.Security.Cert.Certificate cert)
        {
            EnsureLoaded ();
            // In the Android key store a certificate entry stays in memory only and is lost when
            // the key folder is read again, unlike the device store, which keeps it.
            SetKey (alias, cert);
        }

        public void DeleteEntry (string alias)
        {
            EnsureLoaded ();
            lock (entries) {
                entries.Remove (alias);
                if (this == AndroidKeyStore)
                    File.Delete (KeyFile (alias));
            }
        }

        public IList<string> Aliases ()
        {
            EnsureLoaded ();
            lock (entries)
                return new List<string> (entries.Keys);
        }

        public int Size ()
        {
            EnsureLoaded ();
            lock (entries)
                return entries.Count;
        }
    }
}
