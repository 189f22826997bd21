using System;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Service
{
    /// <summary>
    /// A signing certificate picked from the platform key store. The platform fills in the
    /// descriptive values and the two delegates that reach the private key and the encoded
    /// certificate.
    /// </summary>
    public class CertificateInfo
    {
        /// <summary>
        /// The key store alias the certificate is fetched again with.
        /// </summary>
        public string Handle { get; set; }

        public DateTime IssuedOn { get; set; }

        public DateTime ExpiresOn { get; set; }

        public string Thumbprint { get; set; }

        public string IssuedToSubject { get; set; }

        public string IssuedToName { get; set; }

        public string IssuedByName { get; set; }

        public string IssuedByOrganization { get; set; }

        /// <summary>
        /// The algorithm name as the platform gives it, e.g. SHA256withRSA.
        /// </summary>
        public string SignatureAlgorithmName { get; set; }

        public string HashAlgorithmName { get; set; }

        public string KeyAlgorithmName { get; set; }

        /// <summary>
        /// Signs the given bytes with the certificate's private key.
        /// </summary>
        public Func<CertificateInfo, byte[], Task<byte[]>> SignData { get; set; }

        /// <summary>
        /// Returns the encoded public certificate.
        /// </summary>
        public Func<byte[]> GetPublicCertificateData { get; set; }

        /// <summary>
        /// Returns the common name (CN) of a distinguished name such as "CN=Jane Doe, O=Example";
        /// a name without a CN part is returned whole.
        /// </summary>
        public static string GetCN(string distinguishedName)
        {
            if (string.IsNullOrEmpty(distinguishedName))
            {
                return distinguishedName;
            }
            foreach (var part in SplitDistinguishedName(distinguishedName))
            {
                var trimmed = part.Trim();
                if (trimmed.StartsWith("CN=", StringComparison.OrdinalIgnoreCase))
                {
                    var value = trimmed.Substring(3).Trim();
                    if (value.Length >= 2 && value.StartsWith("\"") && value.EndsWith("\""))
                    {
                        value = value.Substring(1, value.Length - 2);
                    }
                    return value;
                }
            }
            return distinguishedName;
        }

        /// <summary>
        /// Splits on commas that are neither escaped nor inside quotes.
        /// </summary>
        private static System.Collections.Generic.List<string> SplitDistinguishedName(string distinguishedName)
        {
            var parts = new System.Collections.Generic.List<string>();
            var current = new System.Text.StringBuilder();
            bool inQuotes = false;
            for (int i = 0; i < distinguishedName.Length; i++)
            {
                char c = distinguishedName[i];
                if (c == '\\' && i + 1 < distinguishedName.Length)
                {
                    current.Append(distinguishedName[++i]);
                    continue;
                }
                if (c == '"')
                {
                    inQuotes = !inQuotes;
                }
                if ((c == ',' || c == ';') && !inQuotes)
                {
                    parts.Add(current.ToString());
                    current.Clear();
                    continue;
                }
                current.Append(c);
            }
            parts.Add(current.ToString());
            return parts;
        }
    }
}
