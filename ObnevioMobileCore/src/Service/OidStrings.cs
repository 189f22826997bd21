/*
 * Dotted object identifiers for signature algorithms, elliptic-curve keys and named curves, held
 * as string constants. SHA-1 appears several times because RSA and DSA each have an entry under
 * the PKCS or ANSI arcs and another under the older OIW arc 1.3.14.3.2.
 */
using System;

namespace Obnevio.Mobile.Core.Service
{
    // A bunch of OID string: https://learn.microsoft.com/en-us/windows/win32/seccrypto/object-identifiers

    // This list is refer to  System.Security.Cryptography.Oid, https://referencesource.microsoft.com/#System/security/system/security/cryptography/Oid.cs
    public static class OidStrings
    {
        /// <summary>
        /// Under the PKCS #1 arc 1.2.840.113549.1.1, the final number picks the hash: 5 is SHA-1,
        /// 11 SHA-256, 12 SHA-384 and 13 SHA-512.
        /// </summary>
        public const String SHA1RSA = "1.2.840.113549.1.1.5";   // szOID_RSA_SHA1RSA, szOID_RSA_SHA1RSA

        public const String SHA1DSA = "1.2.840.10040.4.3";      // szOID_OIWSEC_sha1DSA, szOID_RSA_SHA1RSA
        public const String SHA1RSA_ = "1.3.14.3.2.29";          // szOID_OIWSEC_sha1RSASign, szOID_OIWSEC_sha1RSASign
        public const String SHA1DSA_ = "1.3.14.3.2.13";          // szOID_OIWSEC_dsaSHA1,
        public const String DSASHA1 = "1.3.14.3.2.27";

        /// <summary>
        /// Under the ANSI X9.62 arc 1.2.840.10045, 4.1 is ECDSA with SHA-1, and 4.3.2 to 4.3.4 use
        /// SHA-256, SHA-384 and SHA-512.
        /// </summary>
        public const String SHA1ECDSA = "1.2.840.10045.4.1";      // szOID_ECDSA_SHA1, A

        public const String SHA256RSA = "1.2.840.113549.1.1.11";  // szOID_RSA_SHA256RSA,
        public const String SHA256ECDSA = "1.2.840.10045.4.3.2";  // szOID_ECDSA_SHA256, A

        public const String SHA384RSA = "1.2.840.113549.1.1.12";  // szOID_RSA_SHA384RSA,
        public const String SHA384ECDSA = "1.2.840.10045.4.3.3";  // szOID_ECDSA_SHA384

        public const String SHA512RSA = "1.2.840.113549.1.1.13";  // szOID_RSA_SHA512RSA,
        public const String SHA512ECDSA = "1.2.840.10045.4.3.4";  // szOID_ECDSA_SHA512

        /// <summary>
        /// Marks an elliptic-curve public key; the curve is named by a separate OID, such as those
        /// below.
        /// </summary>
        public const String ECC = "1.2.840.10045.2.1";             // szOID_ECC_PUBLIC_KEY

        /// <summary>
        /// P-256 sits under the X9.62 arc, while P-384 and P-521 sit under 1.3.132.0.
        /// </summary>
        public const String ECDSA_P256 = "1.2.840.10045.3.1.7";    // szOID_ECC_CURVE_P256
        public const String ECDSA_P384 = "1.3.132.0.34";           // szOID_ECC_CURVE_P384
        public const String ECDSA_P521 = "1.3.132.0.35";           // szOID_ECC_CURVE_P521

    }
}
