/*
 * Security contract grouping device-keyed encryption, IV-based encryption of text, bytes and
 * files, migration of existing ciphertext, callback-driven device authentication, a secure
 * key-value store, and certificate lookup or picking.
 */
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Service;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Util
{
    public interface ISecurityUtil
    {
        /// <summary>
        /// These two take an explicit key; the IV-based methods below take only an IV string, so
        /// their key comes from the implementation.
        /// </summary>
        byte[] DeviceEncrypt(byte[] bytes, string key);
        byte[] DeviceDecrypt(byte[] bytes, string key);
        byte[] Encrypt(string text, string ivString);
        byte[] EncryptBytes(byte[] bytes, string ivString);
        byte[] EncryptFile(string path, string ivString);
        string Decrypt(byte[] cypherText, string ivString);
        byte[] DecryptBytes(byte[] bytes, string ivString);
        byte[] DecryptFile(string path, string ivString);
        /// <summary>
        /// These two overloads take an explicit keyString; the stream form hands its output to a
        /// callback instead of returning it.
        /// </summary>
        void Decrypt(Stream input, string keyString, string ivString, Action<Stream> outputStreamAction);
        string Decrypt(byte[] cypherText, string keyString, string ivString);
        bool CanMigrate { get; }
        byte[] Migrate(byte[] bytes, string ivString);
        void MigrateFile(string path, string ivString);
        /// <summary>
        /// Maps an edoc id to an IV string, the form the IV-based methods take.
        /// </summary>
        string GetEdocIv(int edocId);
        /// <summary>
        /// The Task overload adds tryAgainAction, while the void one makes cancelAction optional;
        /// outcomes arrive through the callbacks, and failures carry an Error.
        /// </summary>
        Task DeviceAuthentication(string message, Action succeedAction, Action fallbackAction, Action<Error> failAction, Action cancelAction, Action tryAgainAction);
        void DeviceAuthentication(string message, Action succeedAction, Action fallbackAction, Action<Error> failAction, Action cancelAction = null);
        bool CanSetSecureValue { get; }
        void SetSecureValue(string key, string value);
        string GetSecureValue(string key);
        Task<CertificateInfo> GetCertificate(string handle);
        Task<CertificateInfo> PickCertificate();
    }
}
