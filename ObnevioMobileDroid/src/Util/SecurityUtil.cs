/*
 * Provides the Android side of the app's security services. These cover AES encryption of strings,
 * byte arrays, files and streams, small secrets wrapped by Android Keystore keys, fingerprint
 * authentication, client certificate selection and signing through KeyChain, RSA device
 * encryption, and an RC4 converter. The methods that take only an IV string use a 32-byte data
 * key. GetSecureKey creates that key on first use and stores it through SetSecureValue, which
 * wraps it with a keystore key and saves the wrapped bytes in SecurityKeyRepository;
 * GetSecureBytes reverses this. Every IV is the MD5 hash of a caller's string, and every explicit
 * key string is hashed with SHA-256. The migrate methods re-encrypt data made under the key
 * derived from KeyString so that it uses the secure key instead.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Java.Security;
using Java.Security.Cert;
using Javax.Security.Auth.X500;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.DataAccessLayer;
using Obnevio.Mobile.Core.Service;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Droid.Util;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Plugin.File;
using MvvmCross.Platforms.Android;
using AppCompatApplication = Android.App.Application;
using Android.OS;
using Android.Content;
using Javax.Crypto;
using Javax.Crypto.Spec;
using System.Text;
using Android.Security.Keystore;
using Android.Security;
using Java.Math;
using System.Globalization;
using Android.Runtime;
using System.Security;
using System.Text.RegularExpressions;
using AndroidX.Core.OS;
using AndroidX.Core.Hardware.Fingerprint;

namespace Obnevio.Mobile.Droid.Util
{
    /// <summary>
    /// The public methods that fetch the data key take lock(this). This makes fetch-or-create of
    /// that key atomic for callers sharing one instance, so two threads cannot each generate and
    /// store a different key.
    /// </summary>
    public class SecurityUtil : ISecurityUtil
    {
        #region LocalField

        /// <summary>
        /// Resolved once, when the class is first initialised, so IMvxFileStore must already be
        /// registered in the MvvmCross container by then. It maps the app-relative paths that
        /// callers pass into native file-system paths.
        /// </summary>
        private static readonly IMvxFileStore FileStore = Mvx.IoCProvider.Resolve<IMvxFileStore>();

        #endregion

        #region BiometricCallback

        /// <summary>
        /// Builds the CryptoObject that fingerprint authentication binds to. It owns an
        /// AES/CBC/PKCS7 key in AndroidKeyStore that needs user authentication, creates that key on
        /// first use, and recreates it once if the keystore reports it permanently invalidated.
        /// </summary>
        public class CryptoObjectHelper
        {
            /// <summary>
            /// Alias of the authentication-bound key. CreateCipher deletes the entry and GetKey
            /// recreates it under this same alias.
            /// </summary>
            static readonly string KEY_NAME = "com.xamarin.android.obnevio.fingerprint_authentication_key";
            static readonly string KEYSTORE_NAME = "AndroidKeyStore";
            static readonly string KEY_ALGORITHM = KeyProperties.KeyAlgorithmAes;
            static readonly string BLOCK_MODE = KeyProperties.BlockModeCbc;
            static readonly string ENCRYPTION_PADDING = KeyProperties.EncryptionPaddingPkcs7;
            /// <summary>
            /// Joined from the three KeyProperties constants, so the key's block mode and padding
            /// in CreateKey always match the cipher created for it.
            /// </summary>
            static readonly string TRANSFORMATION = KEY_ALGORITHM + "/" + BLOCK_MODE + "/" + ENCRYPTION_PADDING;
            readonly KeyStore _keystore;

            public CryptoObjectHelper()
            {
                // Load(null) initialises the AndroidKeyStore provider with no stream or password,
                // which must happen before IsKeyEntry or GetKey can be called.
                _keystore = KeyStore.GetInstance(KEYSTORE_NAME);
                _keystore.Load(null);
            }

            public FingerprintManagerCompat.CryptoObject BuildCryptoObject()
            {
                // A new cipher is built on every call, so the key check and invalidation recovery
                // in CreateCipher run each time authentication starts.
                return new FingerprintManagerCompat.CryptoObject(CreateCipher());
            }

            /// <summary>
            /// Returns a cipher initialised with the stored key. If Init reports the key
            /// permanently invalidated, the entry is deleted and the method calls itself once with
            /// retry false, which makes GetKey generate a new key. A second invalidation is wrapped
            /// in an Exception and thrown, so the recursion is at most one level deep.
            /// </summary>
            Cipher CreateCipher(bool retry = true)
            {
                var key = GetKey();
                var cipher = Cipher.GetInstance(TRANSFORMATION);

                try
                {
                    // The keystore raises KeyPermanentlyInvalidatedException at Init rather than
                    // at key lookup, which is why the recovery wraps this call.
                    cipher.Init(CipherMode.WrapMode, key);
                }
                catch (Android.Security.Keystore.KeyPermanentlyInvalidatedException ex)
                {
                    // With the entry gone, IsKeyEntry is false on the retry and CreateKey makes a
                    // fresh key under the same alias.
                    _keystore.DeleteEntry(KEY_NAME);
                    if (retry)
                    {
                        return CreateCipher(false);
                    }
                    else
                    {
                        throw new Exception("Could not create the cipher for fingerprint authentication.", ex);
                    }
                }
                return cipher;
            }

            IKey GetKey()
            {
                // The key is created lazily here, so the first BuildCryptoObject on a device is
                // also the call that generates it.
                if (!_keystore.IsKeyEntry(KEY_NAME))
                {
                    CreateKey();
                }

                // AndroidKeyStore entries carry no password, so null is passed.
                return _keystore.GetKey(KEY_NAME, null);
            }

            void CreateKey()
            {
                var keyGen = KeyGenerator.GetInstance(KEY_ALGORITHM, KEYSTORE_NAME);
                // SetUserAuthenticationRequired(true) makes the key unusable until the user
                // authenticates. This is what ties a successful fingerprint match to the
                // CryptoObject handed to Authenticate.
                var builder = new KeyGenParameterSpec.Builder(KEY_NAME, KeyStorePurpose.Encrypt | KeyStorePurpose.Decrypt)
                    .SetBlockModes(BLOCK_MODE)
                    .SetEncryptionPaddings(ENCRYPTION_PADDING)
                    .SetUserAuthenticationRequired(true);

                keyGen.Init(builder.Build());
                keyGen.GenerateKey();
            }
        }

        /// <summary>
        /// Routes FingerprintManagerCompat results to the caller's actions. Success runs Success,
        /// hardware and lockout errors run Fallback, other errors run Fail, and help messages are
        /// reported and then run TryAgain, or Fail when TryAgain is null.
        /// </summary>
        private class BiometricCallback : FingerprintManagerCompat.AuthenticationCallback
        {
            /// <summary>
            /// These three codes are matched against errMsgId in OnAuthenticationError and send the
            /// user to Fallback. Every other error code goes to Fail.
            /// </summary>
            private const int ErrorHardwareUnavailable = 1;
            private const int ErrorLockout = 7;
            private const int ErrorLockoutPermanent = 9;

            private Action Success { get; set; }

            private Action Fallback { get; set; }

            private Action<Error> Fail { get; set; }

            private AndroidX.Core.OS.CancellationSignal Cancel { get; set; }

            private Action TryAgain { get; set; }

            private MessageDialogViewModel Prompt { get; set; }

            /// <summary>
            /// Both DeviceAuthentication overloads pass null for prompt. The first also passes null
            /// for tryAgainAction, so in that flow a help message always ends in Fail.
            /// </summary>
            public BiometricCallback(Action succeedAction, Action fallbackAction, Action<Error> failAction, AndroidX.Core.OS.CancellationSignal cancel, Action tryAgainAction, MessageDialogViewModel prompt)
            {
                Success = succeedAction;
                Fallback = fallbackAction;
                Fail = failAction;
                Cancel = cancel;
                TryAgain = tryAgainAction;
            }

            public override void OnAuthenticationSucceeded(FingerprintManagerCompat.AuthenticationResult result)
            {
                // Success runs on a thread-pool task while this callback thread blocks in Wait
                // until it ends. An exception from Success comes back through Wait wrapped in an
                // AggregateException.
                var task = new Task(Success);
                task.Start();
                task.Wait();
            }

            public override void OnAuthenticationError(int errMsgId, Java.Lang.ICharSequence errString)
            {
                // Every error is first shown with the system's error text and no completion
                // action. The switch below then decides between fallback and failure regardless of
                // how the user dismisses the message.
                Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(new Error() { Message = errString.ToString() }, null);
                switch (errMsgId)
                {
                    case ErrorHardwareUnavailable:
                    case ErrorLockout:
                    case ErrorLockoutPermanent:
                        // No usable sensor and a temporary or permanent lockout all send the user
                        // to the alternative path rather than ending authentication as failed.
                        Fallback.Invoke();
                        break;
                    default:
                        // Fail receives null instead of an Error because the message has already
                        // been reported above.
                        Fail.Invoke(null);
                        break;
                }
                Task.FromResult((object)null);
            }

            /// <summary>
            /// Help messages are transient guidance from the sensor. Once the reporter's dialog
            /// completes, the callback retries through TryAgain when one was supplied, otherwise it
            /// ends the attempt through Fail.
            /// </summary>
            public override async void OnAuthenticationHelp(int helpMsgId, Java.Lang.ICharSequence helpString)
            {
                Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(new Error() { Message = helpString.ToString() }, (ignore) =>
                {
                    if (TryAgain != null)
                        TryAgain.Invoke();
                    else
                        Fail.Invoke(null);
                });
                await Task.FromResult((object)null);
            }
        }

        #endregion

        #region Security

        /// <summary>
        /// Fixed passphrase that GetKey hashes into the key Migrate and MigrateFile decrypt with.
        /// Changing it makes any data still encrypted under that derived key unreadable.
        /// </summary>
        private const string KeyString = "LEGACY_KEY_PLACEHOLDER";
        
        /// <summary>
        /// The same alias names both the wrapped data key in SecurityKeyRepository and the keystore
        /// key that wraps it. SetSecureValue and GetSecureBytes rely on the two matching.
        /// </summary>
        private const string KeyAlias = "DefaultKey";

        /// <summary>
        /// Returns the stored 32-byte AES-256 data key. If nothing readable is stored, or the
        /// stored value is not exactly 32 bytes, it creates 32 random bytes and stores them. Any
        /// data encrypted under the earlier key can no longer be decrypted after that.
        /// </summary>
        private byte[] GetSecureKey()
        {
            byte[] bytes = GetSecureBytes(KeyAlias);
            if (bytes == null || bytes.Length != 32)
            {
                bytes = new byte[32];
                System.Security.Cryptography.RandomNumberGenerator.Create().GetBytes(bytes);
                // Storing also generates a new keystore key under KeyAlias. For 32 bytes on API 23
                // and later, the AES/CBC/NoPadding wrap is exactly two 16-byte blocks, so no
                // padding is needed.
                SetSecureValue(KeyAlias, bytes);
            }
            return bytes;
        }
        
        /// <summary>
        /// The text is written through a StreamWriter, whose default encoding is UTF-8, and then
        /// AES-CBC encrypted with PKCS7 padding, the RijndaelManaged defaults. The IV is
        /// MD5(ASCII(ivString)), 16 bytes. A 5-character ASCII string yields 16 bytes of cipher
        /// text, and a 16-character one yields 32 bytes because PKCS7 adds a whole padding block.
        /// </summary>
        public byte[] Encrypt(string text, string ivString)
        {
            // Holding the lock across GetSecureKey keeps a first-time key creation from racing
            // with another locked call on the same instance.
            lock (this)
            {
                return EncryptStringToBytes_AES(text, GetSecureKey(), GetIv(ivString));
            }
        }

        public byte[] EncryptBytes(byte[] bytes, string ivString)
        {
            lock (this)
            {
                return EncryptBytes(bytes, GetSecureKey(), GetIv(ivString));
            }
        }

        /// <summary>
        /// Returns the encrypted bytes and leaves the file unchanged. It returns null for an empty
        /// path or a file that does not exist.
        /// </summary>
        public byte[] EncryptFile(string path, string ivString)
        {
            lock (this)
            {
                return EncryptFile(path, GetSecureKey(), GetIv(ivString));
            }
        }

        /// <summary>
        /// Null or empty cipher text gives "" without touching the key, mirroring the empty-array
        /// result Encrypt gives for empty text.
        /// </summary>
        public string Decrypt(byte[] cypherText, string ivString)
        {
            lock (this)
            {
                return DecryptStringFromBytes_AES(cypherText, GetSecureKey(), GetIv(ivString));
            }
        }

        public byte[] DecryptBytes(byte[] bytes, string ivString)
        {
            lock (this)
            {
                return DecryptBytes(bytes, GetSecureKey(), GetIv(ivString));
            }
        }

        /// <summary>
        /// Reads and decrypts the file at the native path and returns null when the path is empty
        /// or the file is missing.
        /// </summary>
        public byte[] DecryptFile(string path, string ivString)
        {
            return DecryptFile(path, GetSecureKey(), GetIv(ivString));
        }

        /// <summary>
        /// The key is SHA-256 of the ASCII bytes of keyString. Encoding.ASCII replaces each
        /// non-ASCII character with '?', so such strings hash differently than in the UTF-8
        /// overload that takes an output action.
        /// </summary>
        public string Decrypt(byte[] cypherText, string keyString, string ivString)
        {
            return DecryptStringFromBytes_AES(cypherText, GetKey(keyString), GetIv(ivString));
        }

        /// <summary>
        /// Migration writes through SetSecureValue, so it is allowed exactly when the secure store
        /// can be written.
        /// </summary>
        public bool CanMigrate
        {
            get
            {
                return CanSetSecureValue;
            }
        }

        /// <summary>
        /// Decrypts with the key derived from KeyString and re-encrypts under the secure data key,
        /// keeping the same IV string. An empty input decrypts to an empty array, which re-encrypts
        /// to an empty array.
        /// </summary>
        public byte[] Migrate(byte[] bytes, string ivString)
        {
            lock (this)
            {
                var decryptedData = DecryptBytes(bytes, GetKey(KeyString), GetIv(ivString));
                if (decryptedData != null)
                    return EncryptBytes(decryptedData, GetSecureKey(), GetIv(ivString));
                return null;
            }
        }

        /// <summary>
        /// Rewrites an encrypted file in place under the secure key. It returns quietly for an
        /// empty path or a missing file.
        /// </summary>
        public void MigrateFile(string path, string ivString)
        {
            lock (this)
            {
                if (string.IsNullOrEmpty(path))
                {
                    return;
                }

                string nativePath = FileStore.NativePath(path);
                if (!File.Exists(nativePath))
                {
                    return;
                }

                // The whole file is decrypted into memory and its read stream closed before
                // WriteAllBytes reopens the same file for writing. DecryptFile is given the
                // app-relative path and does its own native mapping.
                var decryptedData = DecryptFile(path, GetKey(KeyString), GetIv(ivString));
                if (decryptedData != null)
                {
                    decryptedData = EncryptBytes(decryptedData, GetSecureKey(), GetIv(ivString));
                    File.WriteAllBytes(nativePath, decryptedData);
                }
            }
        }

        /// <summary>
        /// Returns a CryptoStream that decrypts lazily as it is read, so the caller must dispose
        /// it, and disposing it also closes input. Unlike the other decryptors this one uses Zeros
        /// padding, so input must be whole 16-byte blocks and is not checked for PKCS7 padding.
        /// </summary>
        public Stream Decrypt(Stream input, string keyString, string ivString)
        {
            return DecryptStreamToStream(input, GetKey(keyString), GetIv(ivString));
        }

        /// <summary>
        /// Key and IV are derived from UTF-8 bytes, not ASCII, and AesCryptoServiceProvider's
        /// default CBC mode with PKCS7 padding is used. The decrypting stream exists only while
        /// outputStreamAction runs.
        /// </summary>
        public void Decrypt(Stream input, string keyString, string ivString, Action<Stream> outputStreamAction)
        {
            DecryptStreamToStream(input, GetKeyUTF8(keyString), GetIvUTF8(ivString), outputStreamAction);
        }
        
        /// <summary>
        /// Invariant formatting keeps the IV string, and so the MD5 IV, the same under every device
        /// locale. For example, 1234 always becomes "1234".
        /// </summary>
        public string GetEdocIv(int edocId)
        {
            return edocId.ToString(CultureInfo.InvariantCulture);
        }
        #endregion
        
        #region DeviceAuthentication

        /// <summary>
        /// Checks for a fingerprint sensor, enrolled fingerprints and a secure lock screen, in that
        /// order. On the first one missing it calls fallbackAction synchronously and returns.
        /// Otherwise it starts authentication and returns at once, and the outcome arrives later
        /// through BiometricCallback.
        /// </summary>
        public void DeviceAuthentication(string message, Action succeedAction, Action fallbackAction, Action<Error> failAction, Action cancelAction)
        {
            var fingerprintManager = FingerprintManagerCompat.From(AppCompatApplication.Context);
            var cancel = new AndroidX.Core.OS.CancellationSignal();
            var cryptoObjectHelper = new CryptoObjectHelper();
            var callback = new BiometricCallback(succeedAction, fallbackAction, failAction, cancel, null, null);
            if (!Mvx.IoCProvider.Resolve<IDeviceUtil>().HasTouchID)
            {
                fallbackAction();
                return;
            }
            if (!fingerprintManager.HasEnrolledFingerprints)
            {
                fallbackAction();
                return;
            }
            Android.App.KeyguardManager keyguardManager = (Android.App.KeyguardManager)AppCompatApplication.Context.GetSystemService(Android.Content.Context.KeyguardService);
            if (!keyguardManager.IsKeyguardSecure)
            {
                fallbackAction();
                return;
            }
            // BuildCryptoObject may create or regenerate the authentication key here. It throws if
            // even a regenerated key cannot initialise the cipher.
            fingerprintManager.Authenticate(cryptoObjectHelper.BuildCryptoObject(), 0, cancel, callback, null);
        }

        /// <summary>
        /// Runs the same three checks, but on failure it shows a message dialog with localized
        /// texts and does not call fallbackAction. The method contains no await, so the returned
        /// Task is already complete when authentication begins, and results come only through the
        /// callback, which here can use tryAgainAction.
        /// </summary>
        public async Task DeviceAuthentication(string message, Action succeedAction, Action fallbackAction, Action<Error> failAction, Action cancelAction, Action tryAgainAction)
        {
            var fingerprintManager = FingerprintManagerCompat.From(AppCompatApplication.Context);
            var cancel = new AndroidX.Core.OS.CancellationSignal();
            var cryptoObjectHelper = new CryptoObjectHelper();
            var callback = new BiometricCallback(succeedAction, fallbackAction, failAction, cancel, tryAgainAction, null);
            if (!Mvx.IoCProvider.Resolve<IDeviceUtil>().HasTouchID)
            {
                var dialogViewPresenter = Mvx.IoCProvider.Resolve<IDialogViewPresenter>();
                var viewModel = new MessageDialogViewModel() { Title = GetBiometricString("TITLE"), Message = GetBiometricString("NO_SUPPORT"), ShowCancel = false };
                dialogViewPresenter.ShowDialog(viewModel, null);
                return;
            }
            if (!fingerprintManager.HasEnrolledFingerprints)
            {
                var dialogViewPresenter = Mvx.IoCProvider.Resolve<IDialogViewPresenter>();
                var viewModel = new MessageDialogViewModel() { Title = GetBiometricString("TITLE"), Message = GetBiometricString("ENROLL_REQUIRED"), ShowCancel = false };
                dialogViewPresenter.ShowDialog(viewModel, null);
                return;
            }
            Android.App.KeyguardManager keyguardManager = (Android.App.KeyguardManager)AppCompatApplication.Context.GetSystemService(Android.Content.Context.KeyguardService);
            if (!keyguardManager.IsKeyguardSecure)
            {
                var dialogViewPresenter = Mvx.IoCProvider.Resolve<IDialogViewPresenter>();
                var viewModel = new MessageDialogViewModel() { Title = GetBiometricString("TITLE"), Message = GetBiometricString("NO_PASSCODE"), ShowCancel = false };
                dialogViewPresenter.ShowDialog(viewModel, null);
                return;
            }
            fingerprintManager.Authenticate(cryptoObjectHelper.BuildCryptoObject(), 0, cancel, callback, null);
        }

        /// <summary>
        /// Looks up the localized text for keys such as "TITLE" or "NO_SUPPORT" through
        /// IDeviceUtil.
        /// </summary>
        public string GetBiometricString(string input)
        {
            return Mvx.IoCProvider.Resolve<IDeviceUtil>().BiometricString(input);
        }

        #endregion
        
        #region SecureKeyValue

        public bool CanSetSecureValue
        {
            get
            {
                // API 18 (JellyBeanMr2) is the first level where the AndroidKeyStore provider used
                // below exists.
                return Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr2;
            }
        }

        /// <summary>
        /// Encoding.ASCII turns each non-ASCII character into '?', so GetSecureValue returns '?' in
        /// its place. Only ASCII values round-trip unchanged.
        /// </summary>
        public void SetSecureValue(string key, string value)
        {
            SetSecureValue(key, Encoding.ASCII.GetBytes(value));
        }

        /// <summary>
        /// Each call generates a new keystore key under the alias, which replaces any earlier one,
        /// and stores the newly wrapped bytes in the same call. A value wrapped before cannot be
        /// unwrapped afterwards.
        /// </summary>
        public void SetSecureValue(string key, byte[] bytes)
        {
            var store = KeyStore.GetInstance("AndroidKeyStore");
            store.Load(null);
            var alias = key;
            // KeyGenParameterSpec is available only from API 23 (M). Earlier versions take the RSA
            // key-pair branch below.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                var generatedKeyParameters = new KeyGenParameterSpec.Builder(alias, KeyStorePurpose.Encrypt | KeyStorePurpose.Decrypt)
                    .SetBlockModes(KeyProperties.BlockModeCbc)
                    .SetEncryptionPaddings(KeyProperties.EncryptionPaddingNone)
                    .Build();

                var generator = KeyGenerator.GetInstance(KeyProperties.KeyAlgorithmAes, "AndroidKeyStore");
                generator.Init(generatedKeyParameters);
                var generatedKey = generator.GenerateKey();

                // With NoPadding the input length must be a multiple of 16 bytes. A 32-byte data
                // key passes, while a 20-byte value would make DoFinal throw.
                var cipher = Cipher.GetInstance("AES/CBC/NoPadding");
                cipher.Init(CipherMode.EncryptMode, generatedKey);

                // No IV was passed to Init, so the keystore supplies a random one. It is read back
                // and saved as key + "_iv" because GetSecureBytes needs it to decrypt.
                var iv = cipher.GetIV();
                var encryptedBytes = cipher.DoFinal(bytes);
                var repository = new SecurityKeyRepository();
                repository.SetKey(key, encryptedBytes);
                repository.SetKey(key + "_iv", iv);
            }
            else
            {
                // KeyPairGeneratorSpec needs a validity window for the pair's self-signed
                // certificate. It runs from now to one year ahead.
                var now = Java.Util.Calendar.GetInstance(Java.Util.TimeZone.Default);
                var end = Java.Util.Calendar.GetInstance(Java.Util.TimeZone.Default);
                end.Add(Java.Util.CalendarField.Year, 1);

                // The spec builder needs a Context, taken from the current top activity, so this
                // branch expects an activity to be showing.
                var activity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
                var generatedKeyParameters = new KeyPairGeneratorSpec.Builder(activity)
                    .SetAlias(alias)
                    .SetKeySize(2048)
                    .SetKeyType("RSA")
                    .SetSubject(new X500Principal("CN=test"))
                    .SetSerialNumber(BigInteger.One)
                    .SetStartDate(now.Time)
                    .SetEndDate(end.Time)
                    .Build();

                var generator = KeyPairGenerator.GetInstance("RSA", "AndroidKeyStore");
                generator.Initialize(generatedKeyParameters);
                var kp = generator.GenerateKeyPair();

                // PKCS#1 v1.5 padding on a 2048-bit key limits input to 256 - 11 = 245 bytes per
                // call. A 32-byte data key fits.
                var cipher = Javax.Crypto.Cipher.GetInstance("RSA/ECB/PKCS1Padding", "AndroidOpenSSL");
                cipher.Init(Javax.Crypto.CipherMode.EncryptMode, kp.Public);
                var encryptedBytes = cipher.DoFinal(bytes);
                var repository = new SecurityKeyRepository();
                repository.SetKey(key, encryptedBytes);
            }
        }

        /// <summary>
        /// Returns null when nothing is stored or the keystore key is gone. Otherwise it decodes
        /// the bytes as ASCII.
        /// </summary>
        public string GetSecureValue(string key)
        {
            byte[] bytes = GetSecureBytes(key);
            if (bytes == null)
            {
                return null;
            }
            return Encoding.ASCII.GetString(bytes);
        }

        /// <summary>
        /// Reads the wrapped bytes from SecurityKeyRepository and the keystore key under the same
        /// alias, and returns null if either is missing. The cipher is chosen from the key's
        /// algorithm, not the current SDK level, so a value wrapped with RSA on an older OS still
        /// decrypts after an upgrade to API 23 or later.
        /// </summary>
        public byte[] GetSecureBytes(string key)
        {
            var repository = new SecurityKeyRepository();
            var encryptedBytes = repository.GetKey(key);
            if (encryptedBytes == null)
            {
                return null;
            }
            var store = KeyStore.GetInstance("AndroidKeyStore");
            store.Load(null);
            var alias = key;
            var privateKey = store.GetKey(alias, null);
            if (privateKey == null)
            {
                return null;
            }
            Cipher cipher = null;
            if (privateKey.Algorithm == "RSA")
            {
                // The decrypting RSA cipher's provider is chosen by SDK level. The transformation
                // matches the one SetSecureValue encrypts with.
                cipher = Cipher.GetInstance("RSA/ECB/PKCS1Padding", Build.VERSION.SdkInt >= BuildVersionCodes.M ? "AndroidKeyStoreBCWorkaround" : "AndroidOpenSSL");
                cipher.Init(CipherMode.DecryptMode, privateKey);
            }
            else
            {
                cipher = Cipher.GetInstance("AES/CBC/NoPadding");
                // This IV is written only by the AES branch of SetSecureValue, which is the only
                // branch that produces non-RSA keys.
                var ivBytes = repository.GetKey(alias + "_iv");
                cipher.Init(CipherMode.DecryptMode, privateKey, new IvParameterSpec(ivBytes));
            }
            return cipher.DoFinal(encryptedBytes);
        }
        #endregion

        #region SecurityCertification

        /// <summary>
        /// Java Date.Time counts milliseconds since the Unix epoch in UTC, so adding them to the
        /// epoch gives a UTC DateTime. For example, 86,400,000 adds exactly one day.
        /// </summary>
        private DateTime ConvertToSystemDateTime(Java.Util.Date date)
        {
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return dt.AddMilliseconds(date.Time);
        }

        /// <summary>
        /// The task completes with the chosen certificate once the user picks one whose chain
        /// validates. It is cancelled if the user dismisses the chooser, and an invalid pick
        /// reopens the chooser instead of completing.
        /// </summary>
        public Task<CertificateInfo> PickCertificate()
        {
            var source = new TaskCompletionSource<CertificateInfo>();
            PickCertificate(source);
            return source.Task;
        }

        /// <summary>
        /// Computes the SHA-1 digest over the whole DER-encoded certificate returned by GetEncoded,
        /// despite the local's name, and returns it as 40 uppercase hex characters.
        /// </summary>
        public static string GetThumbPrint(X509Certificate cert)
        {
            var digest = MessageDigest.GetInstance("SHA-1");
            var publicKey = cert.GetEncoded();
            digest.Update(publicKey);
            return Hexify(digest.Digest());
        }

        /// <summary>
        /// Writes each byte as two uppercase hex digits, high nibble first. For example, 0x3C
        /// becomes "3C", and an empty array gives "".
        /// </summary>
        public static string Hexify(byte[] bytes)
        {
            var hexDigits = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

            var chars = new StringBuilder(bytes.Length * 2);
            for (var i = 0; i < bytes.Length; i++)
            {
                chars.Append(hexDigits[((bytes[i] & 0xf0) >> 4)]);
                chars.Append(hexDigits[bytes[i] & 0x0f]);
            }

            return chars.ToString();
        }

        /// <summary>
        /// Opens the system KeyChain chooser, and the alias callback validates the selection before
        /// completing source.
        /// </summary>
        private void PickCertificate(TaskCompletionSource<CertificateInfo> source)
        {
            Android.App.Activity context = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            var c = new KeyChainAliasCallBack
            {
                AliasCallback = (string alias) =>
                {
                    // An empty alias means the chooser closed without a selection. Cancelling the
                    // source makes an await on it throw TaskCanceledException.
                    if (string.IsNullOrWhiteSpace(alias))
                    {
                        source.SetCanceled();
                        return;
                    }
                    X509Certificate[] certs = KeyChain.GetCertificateChain(context, alias);
                    bool valid = true;
                    string errorMessage = null;
                    // First pass: CheckValidity throws for any certificate outside its date range.
                    // That stops the loop and leaves errorMessage null, so the generic localized
                    // message is used.
                    foreach (X509Certificate chainCertificate in certs)
                    {
                        try
                        {
                            chainCertificate.CheckValidity();
                        }
                        catch (Exception)
                        {
                            valid = false;
                            break;
                        }
                    }
                    if (valid)
                    {
                        try
                        {
                            // Second pass: PKIX path validation of the full chain against the
                            // device's trusted CA store (AndroidCAStore), with revocation checking
                            // turned off.
                            var cf = CertificateFactory.GetInstance("X509");
                            var cp = cf.GenerateCertPath(certs.OfType<Certificate>().ToList());
                            var validator = Java.Security.Cert.CertPathValidator.GetInstance(Java.Security.Cert.CertPathValidator.DefaultType);
                            KeyStore keyStore = KeyStore.GetInstance("AndroidCAStore");
                            keyStore.Load(null);
                            var parameters = new Java.Security.Cert.PKIXParameters(keyStore);
                            parameters.RevocationEnabled = false;
                            validator.Validate(cp, parameters);
                        }
                        catch (Exception ex)
                        {
                            // Unwraps to the innermost exception so the user sees the most
                            // specific reason for the validation failure.
                            while (ex.InnerException != null)
                            {
                                ex = ex.InnerException;
                            }
                            errorMessage = ex.Message;
                            valid = false;
                        }
                    }
                    if (!valid)
                    {
                        // Once the error is dismissed, the chooser reopens by recursion with the
                        // same source. The task therefore ends only with a valid certificate or a
                        // cancellation.
                        Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(errorMessage ?? Core.BaseApp.GetString("MSG_CERTIFICATE_INVALID", ""), (dialogResult) =>
                        {
                            PickCertificate(source);
                            return;
                        });
                        return;
                    }
                    // The first entry of the chain is the certificate that belongs to the chosen
                    // private key, and that one is described and used for signing.
                    var cert = certs[0];
                    var cpm = CreateCertificate(context, cert, alias);
                    source.SetResult(cpm);
                }
            };
            // Neither call filters by key type, issuer, host or preselected alias, so the chooser
            // lists every installed key.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                KeyChain.ChoosePrivateKeyAlias(context, c, null, null, null, null);
            }
            else
            {
                // Keep the ChoosePrivateKeyAlias call fully compatible with the Gingerbread (Api level 9) version of its java interface
                // https://developer.android.com/reference/android/security/KeyChain#choosePrivateKeyAlias(android.app.Activity,%20android.security.KeyChainAliasCallback,%20java.lang.String[],%20java.security.Principal[],%20java.lang.String,%20int,%20java.lang.String)
                KeyChain.ChoosePrivateKeyAlias(context, c, null, null, null, 0, null);
            }
        }

        /// <summary>
        /// Looks up an alias chosen earlier, on an AsyncTask background thread, and resolves to
        /// null when it has no chain. Unlike PickCertificate it runs no validity or path checks.
        /// </summary>
        public Task<CertificateInfo> GetCertificate(string handle)
        {
            var taskCompleteSource = new TaskCompletionSource<CertificateInfo>();
            Android.OS.AsyncTask.Execute(new Java.Lang.Runnable(() =>
            {
                var context = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
                var certs = KeyChain.GetCertificateChain(context, handle);
                if (certs != null && certs.Count() > 0)
                {
                    var cert = certs[0];
                    var cp = CreateCertificate(context, cert, handle);
                    taskCompleteSource.SetResult(cp);
                    return;
                }
                taskCompleteSource.SetResult(null);
            }));
            return taskCompleteSource.Task;
        }

        /// <summary>
        /// Copies the certificate's dates, names and algorithm into a CertificateInfo and attaches
        /// closures that sign with the alias's private key and export the certificate.
        /// </summary>
        private CertificateInfo CreateCertificate(Android.Content.Context context, Java.Security.Cert.X509Certificate certificate, string alias)
        {
            var certificateInfo = new CertificateInfo()
            {
                Handle = alias,
                IssuedOn = ConvertToSystemDateTime(certificate.NotBefore),
                ExpiresOn = ConvertToSystemDateTime(certificate.NotAfter),
                Thumbprint = GetThumbPrint(certificate),
                IssuedToSubject = certificate.SubjectDN.Name,
                IssuedToName = CertificateInfo.GetCN(certificate.SubjectDN.Name),
                IssuedByName = certificate.IssuerDN.Name,
                IssuedByOrganization = CertificateInfo.GetCN(certificate.IssuerDN.Name),
                SignatureAlgorithmName = certificate.SigAlgName
            };
            // Rewrites any casing of "with" as lowercase so the Split below finds it. For example,
            // "SHA256WITHRSA" becomes "SHA256withRSA", which splits into "SHA256" and "RSA". Names
            // without exactly one "with" leave the hash and key names unset.
            certificateInfo.SignatureAlgorithmName = Regex.Replace(certificateInfo.SignatureAlgorithmName, "with", "with", RegexOptions.IgnoreCase);
            var parts = certificateInfo.SignatureAlgorithmName.Split(new string[] { "with" }, StringSplitOptions.None);
            if (parts.Length == 2)
            {
                certificateInfo.HashAlgorithmName = parts[0].ToUpper();
                certificateInfo.KeyAlgorithmName = parts[1].ToUpper();
            }
            // The signature algorithm comes from the SignatureAlgorithmName of the CertificateInfo
            // passed in. The KeyChain private-key lookup, InitSign and Update run synchronously on
            // the calling thread, and only Sign runs on Task.Run.
            certificateInfo.SignData = (cert, bytes) =>
            {
                var signature = Signature.GetInstance(cert.SignatureAlgorithmName);
                signature.InitSign(KeyChain.GetPrivateKey(context, alias));
                signature.Update(bytes);
                return Task.Run(() =>
                {
                    return signature.Sign();
                });
            };
            // Returns the DER encoding of the certificate captured when this CertificateInfo was
            // built.
            certificateInfo.GetPublicCertificateData = () =>
            {
                return certificate.GetEncoded().ToArray();
            };
            return certificateInfo;
        }

        /// <summary>
        /// Inherits Java.Lang.Object so Android can call it through the IKeyChainAliasCallback Java
        /// interface. Alias simply forwards to the assigned delegate.
        /// </summary>
        private class KeyChainAliasCallBack : Java.Lang.Object, IKeyChainAliasCallback
        {
            public void Alias(string alias)
            {
                AliasCallback?.Invoke(alias);
            }

            public Action<string> AliasCallback { get; set; }
        }
        #endregion

        #region Encryption/Decryption
        /// <summary>
        /// A null or empty string returns an empty array rather than the encryption of an empty
        /// string. DecryptStringFromBytes_AES maps an empty array back to "", so the empty case
        /// round-trips.
        /// </summary>
        private static byte[] EncryptStringToBytes_AES(string plainText, byte[] key, byte[] iv)
        {
            // Check arguments.
            if (plainText == null || plainText.Length <= 0)
            {
                return new byte[0];
            }
            if (key == null || key.Length == 0)
            {
                throw new ArgumentNullException("key");
            }
            if (iv == null || iv.Length == 0)
            {
                throw new ArgumentNullException("iv");
            }
            byte[] encrypted;
            MemoryStream msEncrypt = null;
            System.Security.Cryptography.CryptoStream csEncrypt = null;
            StreamWriter swEncrypt = null;
            System.Security.Cryptography.RijndaelManaged aesAlg = null;

            try
            {
                // Create an RijndaelManaged object
                // with the specified key and IV.
                aesAlg = new System.Security.Cryptography.RijndaelManaged
                {
                    Key = key,
                    IV = iv
                };


                // Create an encryptor to perform the stream transform.
                System.Security.Cryptography.ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for encryption.

                msEncrypt = new MemoryStream();
                csEncrypt = new System.Security.Cryptography.CryptoStream(msEncrypt, encryptor, System.Security.Cryptography.CryptoStreamMode.Write);

                swEncrypt = new System.IO.StreamWriter(csEncrypt);

                //Write all data to the stream.
                swEncrypt.Write(plainText);
            }
            finally
            {
                // Close the streams.
                if (swEncrypt != null)
                {
                    // Closing the writer flushes it and closes the CryptoStream, which writes the
                    // final padded block. The later Close calls repeat on streams that are already
                    // closed.
                    swEncrypt.Close();
                }
                if (csEncrypt != null)
                {
                    csEncrypt.Close();
                }
                if (msEncrypt != null)
                {
                    msEncrypt.Close();
                }

                // Clear the RijndaelManaged object.
                if (aesAlg != null)
                {
                    // Clear releases the key material held by the algorithm object.
                    aesAlg.Clear();
                }
            }

            // Return the encrypted bytes from the memory stream.
            encrypted = msEncrypt.ToArray();
            return encrypted;
        }

        /// <summary>
        /// Encrypts a byte array with AES-CBC and PKCS7 padding. Empty input gives an empty array.
        /// Because PKCS7 always pads, 32 bytes of input become 48 bytes of output.
        /// </summary>
        private static byte[] EncryptBytes(byte[] bytes, byte[] key, byte[] iv)
        {
            // Check arguments.
            if (bytes == null || bytes.Length == 0)
            {
                return new byte[0];
            }
            if (key == null || key.Length == 0 || iv == null || iv.Length == 0)
            {
                throw new System.ArgumentNullException();
            }
            byte[] encrypted;
            System.Security.Cryptography.CryptoStream cryptoStream = null;
            System.Security.Cryptography.RijndaelManaged aesAlg = null;
            try
            {
                // Create an RijndaelManaged object
                // with the specified key and IV.        
                aesAlg = new System.Security.Cryptography.RijndaelManaged
                {
                    Key = key,
                    IV = iv
                };
                // Create an encryptor to perform the stream transform.
                System.Security.Cryptography.ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                var encryptStream = new MemoryStream();
                cryptoStream = new System.Security.Cryptography.CryptoStream(encryptStream, encryptor, System.Security.Cryptography.CryptoStreamMode.Write);

                cryptoStream.Write(bytes, 0, bytes.Length);
                // FlushFinalBlock writes the padded last block, so it has to run before ToArray or
                // the output would be missing it.
                cryptoStream.FlushFinalBlock();

                encrypted = encryptStream.ToArray();
            }
            finally
            {
                if (cryptoStream != null)
                    cryptoStream.Close();
                // Clear the RijndaelManaged object.
                if (aesAlg != null)
                    aesAlg.Clear();
            }
            return encrypted;
        }

        /// <summary>
        /// Reads the file in 16 KiB chunks but keeps the whole cipher text in memory. The key check
        /// runs before the path check, so a bad key throws even when the file is missing.
        /// </summary>
        private static byte[] EncryptFile(string path, byte[] key, byte[] iv)
        {
            // Check arguments.
            if (key == null || key.Length == 0 || iv == null || iv.Length == 0)
            {
                throw new System.ArgumentNullException();
            }
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            string nativePath = FileStore.NativePath(path);
            if (!File.Exists(nativePath))
            {
                return null;
            }
            byte[] encrypted;
            System.Security.Cryptography.CryptoStream cryptoStream = null;
            System.Security.Cryptography.RijndaelManaged aesAlg = null;
            try
            {
                // Create an RijndaelManaged object
                // with the specified key and IV.        
                aesAlg = new System.Security.Cryptography.RijndaelManaged
                {
                    Key = key,
                    IV = iv
                };
                // Create an encryptor to perform the stream transform.
                System.Security.Cryptography.ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                var encryptStream = new MemoryStream();
                cryptoStream = new System.Security.Cryptography.CryptoStream(encryptStream, encryptor, System.Security.Cryptography.CryptoStreamMode.Write);

                var buffer = new byte[16384];
                using (var inputStream = File.OpenRead(nativePath))
                {
                    int read;
                    while ((read = inputStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        cryptoStream.Write(buffer, 0, read);
                    }
                }
                cryptoStream.FlushFinalBlock();
                encrypted = encryptStream.ToArray();
            }
            finally
            {
                if (cryptoStream != null)
                    cryptoStream.Close();
                // Clear the RijndaelManaged object.
                if (aesAlg != null)
                    aesAlg.Clear();
            }
            return encrypted;
        }

        /// <summary>
        /// The return inside try still runs the finally, so every stream is closed and the
        /// algorithm cleared after the text is read.
        /// </summary>
        private static string DecryptStringFromBytes_AES(byte[] cipherText, byte[] key, byte[] iv)
        {
            if (cipherText == null || cipherText.Length == 0)
            {
                return "";
            }
            // Check arguments.
            if (key == null || key.Length == 0)
            {
                throw new ArgumentNullException("key");
            }
            if (iv == null || iv.Length == 0)
            {
                throw new ArgumentNullException("iv");
            }

            // Declare the RijndaelManaged object
            // used to decrypt the data.
            System.Security.Cryptography.RijndaelManaged aesAlg = null;

            // Declare the string used to hold
            // the decrypted text.
            string plaintext;


            MemoryStream msDecrypt = null;
            System.Security.Cryptography.CryptoStream csDecrypt = null;
            StreamReader srDecrypt = null;
            try
            {
                aesAlg = new System.Security.Cryptography.RijndaelManaged();
                // Create an RijndaelManaged object with the specified key and IV.
                aesAlg.Key = key;
                aesAlg.IV = iv;

                // Create a decrytor to perform the stream transform.
                System.Security.Cryptography.ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for decryption.
                msDecrypt = new MemoryStream(cipherText);
                csDecrypt = new System.Security.Cryptography.CryptoStream(msDecrypt, decryptor, System.Security.Cryptography.CryptoStreamMode.Read);


                srDecrypt = new System.IO.StreamReader(csDecrypt);

                // Read the decrypted bytes from the decrypting stream
                // and place them in a string.
                plaintext = srDecrypt.ReadToEnd();

                return plaintext;
            }
            finally
            {
                // Close the streams.
                if (srDecrypt != null)
                {
                    srDecrypt.Close();
                }
                if (csDecrypt != null)
                {
                    csDecrypt.Close();
                }
                if (msDecrypt != null)
                {
                    msDecrypt.Close();
                }

                // Clear the RijndaelManaged object.
                if (aesAlg != null)
                {
                    aesAlg.Clear();
                }
            }
        }

        /// <summary>
        /// Empty input returns an empty array without using the key. Reading the CryptoStream to
        /// the end makes it strip the PKCS7 padding from the last block.
        /// </summary>
        private static byte[] DecryptBytes(byte[] bytes, byte[] key, byte[] iv)
        {

            if (bytes == null || bytes.Length == 0)
            {
                return new byte[0];
            }
            // Check arguments.
            if (key == null || key.Length == 0 || iv == null || iv.Length == 0)
            {
                throw new System.ArgumentNullException();
            }

            // Declare the RijndaelManaged object
            // used to decrypt the data.
            System.Security.Cryptography.RijndaelManaged aesAlg = null;

            byte[] decrypted;
            System.Security.Cryptography.CryptoStream cryptoStream = null;
            try
            {
                aesAlg = new System.Security.Cryptography.RijndaelManaged();
                // Create an RijndaelManaged object with the specified key and IV.
                aesAlg.Key = key;
                aesAlg.IV = iv;

                // Create a decrytor to perform the stream transform.
                System.Security.Cryptography.ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                cryptoStream = new System.Security.Cryptography.CryptoStream(new MemoryStream(bytes), decryptor, System.Security.Cryptography.CryptoStreamMode.Read);

                var buffer = new byte[16384];
                using (var res = new MemoryStream())
                {
                    int read;
                    while ((read = cryptoStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        res.Write(buffer, 0, read);
                    }
                    decrypted = res.ToArray();
                }
            }
            finally
            {
                // Close the streams.
                if (cryptoStream != null)
                {
                    cryptoStream.Close();
                }
                // Clear the RijndaelManaged object.
                if (aesAlg != null)
                {
                    aesAlg.Clear();
                }
            }
            return decrypted;
        }

        /// <summary>
        /// Mirrors EncryptFile's argument order and null results. Any read stays within the 16 KiB
        /// buffer, but the decrypted result is held in memory as one array.
        /// </summary>
        private static byte[] DecryptFile(string path, byte[] key, byte[] iv)
        {
            // Check arguments.
            if (key == null || key.Length == 0 || iv == null || iv.Length == 0)
            {
                throw new System.ArgumentNullException();
            }
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            string nativePath = FileStore.NativePath(path);
            if (!File.Exists(nativePath))
            {
                return null;
            }
            // Declare the RijndaelManaged object
            // used to decrypt the data.
            System.Security.Cryptography.RijndaelManaged aesAlg = null;

            byte[] decrypted;
            System.Security.Cryptography.CryptoStream cryptoStream = null;
            try
            {
                aesAlg = new System.Security.Cryptography.RijndaelManaged();
                // Create an RijndaelManaged object with the specified key and IV.
                aesAlg.Key = key;
                aesAlg.IV = iv;

                // Create a decrytor to perform the stream transform.
                System.Security.Cryptography.ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                // The file stream is owned by the CryptoStream, so closing it in the finally also
                // closes the file.
                cryptoStream = new System.Security.Cryptography.CryptoStream(File.OpenRead(nativePath), decryptor, System.Security.Cryptography.CryptoStreamMode.Read);

                var buffer = new byte[16384];
                using (var res = new MemoryStream())
                {
                    int read;
                    while ((read = cryptoStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        res.Write(buffer, 0, read);
                    }
                    decrypted = res.ToArray();
                }
            }
            finally
            {
                // Close the streams.
                if (cryptoStream != null)
                {
                    cryptoStream.Close();
                }
                // Clear the RijndaelManaged object.
                if (aesAlg != null)
                {
                    aesAlg.Clear();
                }
            }
            return decrypted;
        }

        /// <summary>
        /// With null input the action receives an empty MemoryStream, so callers always get a
        /// stream. The CryptoStream is disposed as soon as the action returns, so the action must
        /// read it completely before returning.
        /// </summary>
        private static void DecryptStreamToStream(Stream inputStream, byte[] key, byte[] iv, Action<Stream> outputStreamAction)
        {
            if (inputStream == null)
            {
                outputStreamAction(new MemoryStream());
                return;
            }
            // Check arguments.
            if (key == null || key.Length == 0 || iv == null || iv.Length == 0)
            {
                throw new System.ArgumentNullException();
            }

            using (var aesAlg = new System.Security.Cryptography.AesCryptoServiceProvider())
            {
                using (var decryptor = aesAlg.CreateDecryptor(key, iv))
                {
                    using (var csDecrypt = new System.Security.Cryptography.CryptoStream(inputStream, decryptor, System.Security.Cryptography.CryptoStreamMode.Read))
                    {
                        outputStreamAction(csDecrypt);
                    }
                }
            }
        }

        /// <summary>
        /// With null input this returns an empty MemoryStream. Otherwise the returned stream
        /// decrypts input as it is read.
        /// </summary>
        private static Stream DecryptStreamToStream(Stream inputStream, byte[] key, byte[] iv)
        {
            if (inputStream == null)
            {
                return new MemoryStream();
            }
            // Check arguments.
            if (key == null || key.Length == 0 || iv == null || iv.Length == 0)
            {
                throw new System.ArgumentNullException();
            }


            // Declare the RijndaelManaged object
            // used to decrypt the data.
            System.Security.Cryptography.RijndaelManaged aesAlg = null;

            try
            {
                aesAlg = new System.Security.Cryptography.RijndaelManaged();
                // Create an RijndaelManaged object with the specified key and IV.
                aesAlg.Key = key;
                aesAlg.IV = iv;
                aesAlg.Padding = System.Security.Cryptography.PaddingMode.Zeros;
                aesAlg.Mode = System.Security.Cryptography.CipherMode.CBC;

                // Create a decrytor to perform the stream transform.
                System.Security.Cryptography.ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                return new System.Security.Cryptography.CryptoStream(inputStream, decryptor, System.Security.Cryptography.CryptoStreamMode.Read);
            }
            finally
            {
                // Clear the RijndaelManaged object.
                if (aesAlg != null)
                {
                    aesAlg.Clear();
                }
            }
        }

        /// <summary>
        /// SHA-256 always gives 32 bytes, which selects AES-256. For ASCII-only strings this
        /// matches GetKey, and the two differ once a character such as 'é' appears, because ASCII
        /// encodes it as '?'.
        /// </summary>
        private static byte[] GetKeyUTF8(string key)
        {
            using (System.Security.Cryptography.SHA256 sha256 = System.Security.Cryptography.SHA256.Create())
            {
                return sha256.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
        }

        /// <summary>
        /// SHA-256 of the ASCII bytes of the string, 32 bytes. It is used for KeyString and for
        /// explicit key strings in Decrypt and the stream overload that returns a Stream.
        /// </summary>
        private static byte[] GetKey(string key)
        {
            using (System.Security.Cryptography.SHA256 sha256 = System.Security.Cryptography.SHA256.Create())
            {
                return sha256.ComputeHash(Encoding.ASCII.GetBytes(key));
            }
        }

        /// <summary>
        /// MD5 always gives 16 bytes, exactly the AES block size an IV must have. This is the UTF-8
        /// variant used only by the action-based stream decryption.
        /// </summary>
        private static byte[] GetIvUTF8(string ivString)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                return md5.ComputeHash(Encoding.UTF8.GetBytes(ivString));
            }
        }

        /// <summary>
        /// For example, GetEdocIv(42) gives "42", and the IV is MD5 of those two ASCII bytes.
        /// </summary>
        private static byte[] GetIv(string ivString)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                return md5.ComputeHash(Encoding.ASCII.GetBytes(ivString));
            }
        }
        #endregion

        #region RSAEncryption

        /// <summary>
        /// Generates a new RSA-2048 pair under the alias on every call, replacing any earlier pair.
        /// Only the most recent cipher text for an alias can be decrypted with DeviceDecrypt, and
        /// input is limited to 245 bytes by PKCS#1 v1.5 padding.
        /// </summary>
        public byte[] DeviceEncrypt(byte[] bytes, string key)
        {
            var store = KeyStore.GetInstance("AndroidKeyStore");
            store.Load(null);
            var alias = key;

            var now = Java.Util.Calendar.GetInstance(Java.Util.TimeZone.Default);
            var end = Java.Util.Calendar.GetInstance(Java.Util.TimeZone.Default);
            end.Add(Java.Util.CalendarField.Year, 1);

            var activity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            var generatedKeyParameters = new KeyPairGeneratorSpec.Builder(activity)
                .SetAlias(alias)
                .SetKeySize(2048)
                .SetKeyType("RSA")
                .SetSubject(new X500Principal("CN=test"))
                .SetSerialNumber(BigInteger.One)
                .SetStartDate(now.Time)
                .SetEndDate(end.Time)
                .Build();

            var generator = KeyPairGenerator.GetInstance("RSA", "AndroidKeyStore");
            generator.Initialize(generatedKeyParameters);
            var kp = generator.GenerateKeyPair();

            var cipher = Javax.Crypto.Cipher.GetInstance("RSA/ECB/PKCS1Padding", "AndroidOpenSSL");
            cipher.Init(Javax.Crypto.CipherMode.EncryptMode, kp.Public);
            return cipher.DoFinal(bytes);
        }

        /// <summary>
        /// Returns null when no key exists under the alias. It uses the same SDK-dependent provider
        /// choice as GetSecureBytes.
        /// </summary>
        public byte[] DeviceDecrypt(byte[] bytes, string key)
        {
            var store = KeyStore.GetInstance("AndroidKeyStore");
            store.Load(null);
            var alias = key;
            var privateKey = store.GetKey(alias, null);
            if (privateKey == null)
            {
                return null;
            }
            var cipher = Cipher.GetInstance("RSA/ECB/PKCS1Padding", Build.VERSION.SdkInt >= BuildVersionCodes.M ? "AndroidKeyStoreBCWorkaround" : "AndroidOpenSSL");
            cipher.Init(CipherMode.DecryptMode, privateKey);
            return cipher.DoFinal(bytes);
        }
        #endregion
        
        #region RC4

        /// <summary>
        /// Additional encryption algorithm not used in security implementation, 
        /// but used for converting the encryption settings between clients.
        /// </summary>
        public class RC4
        {
            #region privated members
            /// <summary>
            /// Size of the permutation, and every index is taken modulo this value.
            /// </summary>
            private const int N = 256;

            /// <summary>
            /// The permutation state. Rc4Initialize rebuilds it at the start of each EnDeCrypt and
            /// of each incremental run.
            /// </summary>
            private byte[] _sbox;

            private string _password;
            private byte[] _bytes;

            /// <summary>
            /// Tells EnDeCryptIncrementally whether the state and output buffer are already set up
            /// for the current run.
            /// </summary>
            private bool _hasInitialized;
            private byte[] _resultBytes;

            /// <summary>
            /// Stream indices kept between incremental calls, so chunks continue the same
            /// keystream.
            /// </summary>
            private int _indexI;
            private int _indexJ;
            private int _resultCount;
            #endregion

            #region Public method
            public RC4(string password, byte[] bytes)
            {
                _password = password;
                _bytes = bytes;
            }

            public RC4(string password)
            {
                _password = password;
            }

            public byte[] Bytes
            {
                get { return _bytes; }
                set { _bytes = value; }
            }

            public string Password
            {
                get { return _password; }
                set { _password = value; }
            }

            /// <summary>
            /// Encrypting and decrypting are the same XOR with the keystream. Because it
            /// reinitialises on every call, repeating a call with the same password and bytes gives
            /// the same result.
            /// </summary>
            public byte[] EnDeCrypt()
            {
                Rc4Initialize();

                var i = 0;
                var j = 0;

                var result = new byte[_bytes.Length];

                for (var x = 0; x < _bytes.Length; x++)
                {
                    // Keystream step: advance i, add S[i] to j, swap, then output the entry at
                    // (S[i] + S[j]) mod 256. For example, with S[i] = 200 and S[j] = 100 the
                    // output index is 300 % 256 = 44.
                    i = (i + 1) % N;
                    j = (j + _sbox[i]) % N;

                    byte temp = _sbox[i];
                    _sbox[i] = _sbox[j];
                    _sbox[j] = temp;

                    byte key = _sbox[(_sbox[i] + _sbox[j]) % N];

                    result[x] = (byte)(_bytes[x] ^ key);
                }

                return result;
            }

            /// <summary>
            /// Must be set to a positive value before the first incremental call. It sizes the
            /// result buffer, and when the processed count reaches it the run ends.
            /// </summary>
            public long TotalLength { get; set; }

            public byte[] ConvertedBytes
            {
                get
                {
                    return _resultBytes;
                }
            }

            /// <summary>
            /// Processes chunks in order, keeping the permutation and indices between calls, so the
            /// output matches one EnDeCrypt over the joined input. Counts must add up to exactly
            /// TotalLength, because going past it throws IndexOutOfRangeException. For example,
            /// with TotalLength 10, calls of 4 and then 6 bytes finish the run.
            /// </summary>
            public void EnDeCryptIncrementally(byte[] buffer, int count)
            {
                if (!_hasInitialized)
                {
                    Rc4Initialize();

                    // Checked only after the key schedule, so a missing TotalLength is reported on
                    // the first call of each run.
                    if (TotalLength <= 0)
                        throw new ArgumentException();

                    _resultBytes = new byte[TotalLength];

                    _indexI = _indexJ = 0;

                    _resultCount = 0;

                    _hasInitialized = true;
                }

                for (int x = 0; x < count; x++)
                {
                    _indexI = (_indexI + 1) % N;
                    _indexJ = (_indexJ + _sbox[_indexI]) % N;

                    byte temp = _sbox[_indexI];
                    _sbox[_indexI] = _sbox[_indexJ];
                    _sbox[_indexJ] = temp;

                    byte key = _sbox[(_sbox[_indexI] + _sbox[_indexJ]) % N];

                    _resultBytes[_resultCount + x] = (byte)(buffer[x] ^ key);
                }

                _resultCount += count;

                // Only the flag is reset. ConvertedBytes keeps returning the finished result until
                // the next call starts a new run and allocates a new buffer.
                if (_resultCount == TotalLength)
                    _hasInitialized = false;
            }
            #endregion

            #region Private method
            /// <summary>
            /// Starts from the identity permutation, then swaps each entry with a position driven
            /// by the password bytes repeated to fill 256 entries. An empty password makes i %
            /// passwordLength divide by zero.
            /// </summary>
            private void Rc4Initialize()
            {
                _sbox = new byte[N];

                var tempVector = new byte[N];

                var passwordLength = _password.Length;

                byte[] passwordBytes = GetBytes(_password);

                for (var i = 0; i < N; i++)
                {
                    tempVector[i] = passwordBytes[i % passwordLength];
                    _sbox[i] = (byte)i;
                }

                var j = 0;

                for (var i = 0; i < N; i++)
                {
                    j = (j + _sbox[i] + tempVector[i]) % N;

                    var temp = _sbox[i];
                    _sbox[i] = _sbox[j];
                    _sbox[j] = temp;
                }

            }

            /// <summary>
            /// Copies the string's UTF-16 code units in the machine's byte order, two bytes per
            /// character. For example, a three-character password gives six bytes.
            /// </summary>
            private static byte[] GetBytes(string str)
            {
                var bytes = new byte[str.Length * 2];
                Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
                return bytes;
            }
            #endregion
        }
        #endregion
    }
}
