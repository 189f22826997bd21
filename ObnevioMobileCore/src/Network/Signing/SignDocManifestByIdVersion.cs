using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Signing
{
    /// <summary>
    /// Data structure to hold request object for the SignDocManifestByIdVersionEx web service call
    /// </summary>
    [DataContract]
    public class SignDocManifestByIdVersionExRequest : BaseRepositoryRequest
    {
        /// <summary>
        /// The entry ID of the document.
        /// </summary>
        [DataMember(Name = "id")]
        public int Id { get; set; }

        /// <summary>
        /// Public certificate data
        /// </summary>
        [DataMember(Name = "publicCertData")]
        public string PublicCertData { get; set; }

        /// <summary>
        /// Signature for the manifest
        /// </summary>
        [DataMember(Name = "manifestSigData")]
        public string ManifestSigData { get; set; }

        /// <summary>
        /// Comment by the signer
        /// </summary>
        [DataMember(Name = "signatureComment")]
        public string SignatureComment { get; set; }

        /// <summary>
        /// Signature image
        /// </summary>
        [DataMember(Name = "signatureImage")]
        public string SignatureImage { get; set; }

        /// <summary>
        /// Image type for the signature image
        /// </summary>
        [DataMember(Name = "imageMimeType")]
        public string ImageMimeType { get; set; }

        /// <summary>
        /// Document version to sign
        /// </summary>
        [DataMember(Name = "version")]
        public int Version { get; set; }

        /// <summary>
        /// True if the user chooses to remove the previous signatures
        /// </summary>
        [DataMember(Name = "removePrevSigs")]
        public bool RemovePrevSigs { get; set; }

        /// <summary>
        /// The certificate thumbprint used to identify signer's certificate
        /// For certificates which were manually enrolled, this will be a string of 40 hex digits (0 to 9 or A to F)
        /// For cloud certificates, this will be the string "cloud_esign"
        /// </summary>
        [DataMember(Name = "certThumbPrint")]
        public string CertThumbPrint { get; set; }

        /// <summary>
        /// The method the signature was performed
        /// </summary>
        [DataMember(Name = "method")]
        public string Method { get; set; }
    }

    /// <summary>
    /// Submits a signed manifest together with the certificate, comment, image, version and
    /// thumbprint; the server replies with a boolean result.
    /// </summary>
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Signing.ashx/SignDocManifestByIdVersionEx")]
    public class SignDocManifestByIdVersionExWS : JsonWebService<SignDocManifestByIdVersionExRequest, bool> { }
}
