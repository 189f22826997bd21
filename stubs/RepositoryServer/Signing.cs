// Part of the repository server stand-in: Signing.ashx, digital signatures of documents. Each
// document version has a manifest (XML naming the version's pages and electronic file with their
// hashes); a signature keeps the signer's certificate, the signed bytes' signature, an image and a
// comment, and is verified by rebuilding the manifest of its version and checking the signature
// with the certificate's key.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Linq;
using Obnevio.Mobile.Core.Network.Metadata;
using Obnevio.Mobile.Core.Network.Signing;

namespace RepositoryServer
{
    /// <summary>A signature on one version of a document.</summary>
    public class DocumentSignature
    {
        public int Id;
        public int Version;
        public string SignerName;
        public string SignerSid;
        public DateTime Timestamp = DateTime.UtcNow;
        public byte[] Certificate;
        public byte[] SignatureData;
        public string Method;
        public string Comment = "";
        public byte[] Image;
        public string ImageMimeType;
        public string Thumbprint;
    }

    public partial class Entry
    {
        public List<DocumentSignature> Signatures { get; } = new List<DocumentSignature>();
    }

    public partial class User
    {
        /// <summary>The signing dialog's settings the user saved (sign existing signatures, remove them).</summary>
        public bool SignExistingSignatures { get; set; }
        public bool RemoveExistingSignatures { get; set; }
    }

    public class SigningArea : IArea
    {
        private static int _nextSignatureId = 1;

        public void Register(Server server)
        {
            server.Mobile("Signing.ashx/GetSignatureThumbprintSet", call => call.Arg<List<int>>("docIDs", new List<int>())
                .SelectMany(id => Document(call, id).Signatures.Select(s => s.Thumbprint)).Distinct().ToList());
            server.Mobile("Signing.ashx/GetSigningDialogSettingsKeys", call => new Dictionary<string, string>
            {
                ["[SETTINGS]SignExistingSignatures"] = call.Session.User.SignExistingSignatures ? "1" : "0",
                ["[SETTINGS]RemoveExistingSignatures"] = call.Session.User.RemoveExistingSignatures ? "1" : "0",
            });
            server.Mobile("Signing.ashx/SetSigningDialogSettingsKeys", call =>
            {
                call.Session.User.SignExistingSignatures = call.Arg<bool>("signExistingSigs");
                call.Session.User.RemoveExistingSignatures = call.Arg<bool>("removeExistingSigs");
                return true;
            });
            server.Mobile("Signing.ashx/GetManifestByIdVersion", call =>
                Convert.ToBase64String(Manifest(Document(call, call.Arg<int>("id")), call.Arg<int>("version"), false)));
            server.Mobile("Signing.ashx/GetManifestByIdVersionWithAllSigs", call =>
                Convert.ToBase64String(Manifest(Document(call, call.Arg<int>("id")), call.Arg<int>("version"), !call.Arg<bool>("removePreviousSigs"))));
            server.Mobile("Signing.ashx/SignDocManifestByIdVersionEx", call => Sign(call, false) != null);
            server.Mobile("Signing.ashx/SignDocManifestByIdVersionWithAllSigsEx", call =>
            {
                var entry = Document(call, call.Arg<int>("id"));
                bool counter = entry.Signatures.Count > 0 && !call.Arg<bool>("removePrevSigs");
                var signature = Sign(call, true);
                return new SignDocManifestByIdVersionWithAllSigsExResponse { Result = signature != null, Counter = counter, Error = signature == null };
            });
            server.Mobile("Signing.ashx/VerifySignaturesBySigListByVersion", call => Verify(call, call.Arg<List<int>>("sigList")));
            server.Mobile("Signing.ashx/VerifySignaturesBySigList", call => Verify(call, call.Arg<List<int>>("sigList")));
            server.Mobile("Signing.ashx/VerifySignaturesById", call => Verify(call, null));
            server.Mobile("Signing.ashx/DeleteSignatureById", call =>
            {
                var entry = Document(call, call.Arg<int>("docID"));
                var signature = entry.Signatures.FirstOrDefault(s => s.Id == call.Arg<int>("sigID"));
                if (signature == null || !CanDelete(call, signature))
                    return false;
                entry.Signatures.Remove(signature);
                return true;
            });
            server.Mobile("Signing.ashx/DeleteSignaturesById", call =>
            {
                var entry = Document(call, call.Arg<int>("docID"));
                var ids = call.Arg<List<int>>("sigIDs", new List<int>());
                var signatures = entry.Signatures.Where(s => ids.Contains(s.Id)).ToList();
                if (signatures.Any(s => !CanDelete(call, s)))
                    return new DeleteSignaturesByIdResponse { ExceptionOccurred = true, ExceptionCode = 9013, ExceptionMsg = "Only the signer may delete a signature. [9013]" };
                entry.Signatures.RemoveAll(signatures.Contains);
                return new DeleteSignaturesByIdResponse { HasDeleted = signatures.Count > 0 };
            });
            server.Mobile("Signing.ashx/GetSignatureInfo", call =>
            {
                var entry = Document(call, call.Arg<int>("docID"));
                var signature = Signature(entry, call.Arg<int>("currentSigId"));
                using (var certificate = X509CertificateLoader.LoadCertificate(signature.Certificate))
                {
                    return new GetSignatureInfoResponse
                    {
                        SignatureID = signature.Id,
                        SignedByUser = signature.SignerName,
                        SignedDateTime = signature.Timestamp.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                        Reason = signature.Comment,
                        SignedVersion = signature.Version,
                        HasImage = signature.Image != null && signature.Image.Length > 0,
                        SigningImage = signature.Image != null && signature.Image.Length > 0 ? Convert.ToBase64String(signature.Image) : null,
                        SubjectInformation = certificate.Subject,
                        IssuedToOrganization = certificate.GetNameInfo(X509NameType.SimpleName, false),
                        IssuedByOrganization = certificate.GetNameInfo(X509NameType.SimpleName, true),
                        IssuedOn = certificate.NotBefore.ToUniversalTime().ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                        ExpiresOn = certificate.NotAfter.ToUniversalTime().ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                        ProtocolName = signature.Method,
                        KeySize = certificate.PublicKey.GetRSAPublicKey()?.KeySize ?? 0,
                        Fingerprint = signature.Thumbprint,
                        CounterSignedBy = new List<Obnevio.Mobile.Core.Model.BusinessLayer.Metadata.CounterSignInfo>(),
                        CounterSigns = new List<Obnevio.Mobile.Core.Model.BusinessLayer.Metadata.CounterSignInfo>(),
                        CountersignedBy = new Dictionary<int, string>(),
                        Countersigns = new Dictionary<int, string>(),
                    };
                }
            });
            server.Mobile("Signing.ashx/GetSignaturesById", call =>
            {
                var entry = Document(call, call.Arg<int>("id"));
                return entry.Signatures.Select(s =>
                {
                    var status = Status(entry, s);
                    return new GetSignatruesByIdResponseEntry
                    {
                        SignatureId = s.Id,
                        SignerName = s.SignerName,
                        SignerSid = s.SignerSid,
                        Comments = s.Comment,
                        Timestamp = s.Timestamp,
                        ImageData = s.Image == null ? null : Convert.ToBase64String(s.Image),
                        ImageMimeType = s.ImageMimeType,
                        IsSignatureValid = status.Status == SignatureValidity.Success,
                        IsCertificateVerified = status.Status != SignatureValidity.Untrusted,
                        ValidationMessage = status.ValidationMessage,
                    };
                }).ToList();
            });
            server.MobileRaw("SignatureImage.aspx", call =>
            {
                var entry = Document(call, int.TryParse(call.Query("documentId"), out var id) ? id : 0);
                var signature = Signature(entry, int.TryParse(call.Query("signatureId"), out var sigId) ? sigId : 0);
                if (signature.Image == null || signature.Image.Length == 0)
                    throw new ServerException("The signature has no image. [9060]", 9060);
                call.ReplyBytes(signature.Image, signature.ImageMimeType ?? "image/png");
            });
        }

        private static Entry Document(Call call, int id)
        {
            var entry = call.Session.Repository.Get(id);
            return entry.IsDocument ? entry : throw new ServerException("The entry is not a document. [9001]", 9001);
        }

        private static DocumentSignature Signature(Entry entry, int id)
        {
            return entry.Signatures.FirstOrDefault(s => s.Id == id) ?? throw new ServerException("The signature " + id + " was not found. [9061]", 9061);
        }

        private static bool CanDelete(Call call, DocumentSignature signature)
        {
            return signature.SignerName == call.Session.User.Name;
        }

        /// <summary>The version a request names: 0 (or none) is the current one.</summary>
        private static int VersionNumber(Entry entry, int version)
        {
            if (version > 0)
                return entry.Versions.Any(v => v.Number == version && !v.IsDeleted) ? version : throw new ServerException("The version " + version + " was not found. [9052]", 9052);
            return entry.Versions.Where(v => !v.IsDeleted).Select(v => v.Number).DefaultIfEmpty(0).Max();
        }

        /// <summary>
        /// The manifest of a version (the current content for a document without versions): the
        /// pages and the electronic file with their SHA-256 hashes; with the signatures already on
        /// that version when they are to be countersigned.
        /// </summary>
        public static byte[] Manifest(Entry entry, int version, bool withSignatures)
        {
            int number = VersionNumber(entry, version);
            var content = entry.Versions.FirstOrDefault(v => v.Number == number);
            var pages = content?.Pages ?? entry.Pages;
            var edoc = content != null ? content.Edoc : entry.Edoc;
            var extension = content != null ? content.Extension : entry.Extension;
            string Hash(byte[] bytes) => Convert.ToHexString(SHA256.HashData(bytes ?? new byte[0]));
            var manifest = new XElement("DocumentManifest",
                new XAttribute("Repository", entry.Repository.Name),
                new XAttribute("EntryId", entry.Id),
                new XAttribute("Version", number),
                new XElement("ElecDoc", new XAttribute("Present", edoc != null), new XAttribute("Extension", extension ?? ""), new XAttribute("Size", edoc?.Length ?? 0), new XAttribute("Sha256", Hash(edoc))),
                pages.Select((p, i) => new XElement("Page", new XAttribute("Number", i + 1), new XAttribute("Id", p.Id), new XAttribute("Image", Hash(p.Image)), new XAttribute("Text", Hash(Encoding.UTF8.GetBytes(p.Text ?? ""))))));
            if (withSignatures)
                manifest.Add(entry.Signatures.Where(s => s.Version == number).Select(s => new XElement("Signature", new XAttribute("Id", s.Id), new XAttribute("Thumbprint", s.Thumbprint), new XAttribute("Data", Convert.ToBase64String(s.SignatureData)))));
            return Encoding.UTF8.GetBytes(manifest.ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>Keeps the signature the request carries if it verifies; null (an error) if not.</summary>
        private static DocumentSignature Sign(Call call, bool withSignatures)
        {
            var entry = Document(call, call.Arg<int>("id"));
            int version = VersionNumber(entry, call.Arg<int>("version"));
            byte[] certificate, signatureData, image;
            try
            {
                certificate = Convert.FromBase64String(call.Arg<string>("publicCertData") ?? "");
                signatureData = Convert.FromBase64String(call.Arg<string>("manifestSigData") ?? "");
                image = Convert.FromBase64String(call.Arg<string>("signatureImage") ?? "");
            }
            catch (FormatException)
            {
                throw new ServerException("The signature data is not base64. [9062]", 9062);
            }
            bool removePrevious = call.Arg<bool>("removePrevSigs");
            var signature = new DocumentSignature
            {
                Id = _nextSignatureId++,
                Version = version,
                SignerName = call.Session.User.Name,
                SignerSid = call.Session.User.Sid,
                Certificate = certificate,
                SignatureData = signatureData,
                Method = call.Arg<string>("method") ?? "RSA-SHA256",
                Comment = call.Arg<string>("signatureComment") ?? "",
                Image = image.Length == 0 ? null : image,
                ImageMimeType = call.Arg<string>("imageMimeType"),
            };
            X509Certificate2 parsed;
            try
            {
                parsed = X509CertificateLoader.LoadCertificate(certificate);
            }
            catch (CryptographicException)
            {
                throw new ServerException("The certificate cannot be read. [9063]", 9063);
            }
            using (parsed)
                signature.Thumbprint = parsed.Thumbprint;
            var thumbprint = call.Arg<string>("certThumbPrint");
            if (!string.IsNullOrEmpty(thumbprint) && !string.Equals(thumbprint, signature.Thumbprint, StringComparison.OrdinalIgnoreCase))
                throw new ServerException("The thumbprint does not match the certificate. [9064]", 9064);
            var manifest = Manifest(entry, version, withSignatures && !removePrevious);
            if (!SignatureMatches(signature, manifest))
                throw new ServerException("The signature does not match the document's manifest. [9065]", 9065);
            if (removePrevious)
                entry.Signatures.RemoveAll(s => s.Version == version);
            entry.Signatures.Add(signature);
            return signature;
        }

        /// <summary>The signed bytes: the manifest, the image and the comment in UTF-16.</summary>
        private static bool SignatureMatches(DocumentSignature signature, byte[] manifest)
        {
            var comment = string.IsNullOrWhiteSpace(signature.Comment) ? new byte[0] : Encoding.Unicode.GetBytes(signature.Comment);
            var signed = manifest.Concat(signature.Image ?? new byte[0]).Concat(comment).ToArray();
            var hash = (signature.Method ?? "").ToUpperInvariant().Replace("-", "") switch
            {
                var m when m.EndsWith("SHA1") => HashAlgorithmName.SHA1,
                var m when m.EndsWith("SHA384") => HashAlgorithmName.SHA384,
                var m when m.EndsWith("SHA512") => HashAlgorithmName.SHA512,
                _ => HashAlgorithmName.SHA256,
            };
            try
            {
                using (var certificate = X509CertificateLoader.LoadCertificate(signature.Certificate))
                using (var rsa = certificate.GetRSAPublicKey())
                    return rsa != null && rsa.VerifyData(signed, signature.SignatureData, hash, RSASignaturePadding.Pkcs1);
            }
            catch (CryptographicException)
            {
                return false;
            }
        }

        /// <summary>
        /// Success when the signature matches the manifest of its version as it is now and the
        /// certificate was valid when it signed; Invalid when the content changed; Untrusted when
        /// the certificate was not valid then.
        /// </summary>
        private static SignatureValidityClass Status(Entry entry, DocumentSignature signature)
        {
            if (!entry.Versions.Any(v => v.Number == signature.Version && !v.IsDeleted) && signature.Version != 0)
                return new SignatureValidityClass { Status = SignatureValidity.Invalid, ValidationMessage = "The signed version was deleted." };
            if (!SignatureMatches(signature, Manifest(entry, signature.Version, false)) && !SignatureMatches(signature, Manifest(entry, signature.Version, true)))
                return new SignatureValidityClass { Status = SignatureValidity.Invalid, ValidationMessage = "The document changed after it was signed." };
            using (var certificate = X509CertificateLoader.LoadCertificate(signature.Certificate))
            {
                if (signature.Timestamp < certificate.NotBefore.ToUniversalTime() || signature.Timestamp > certificate.NotAfter.ToUniversalTime())
                    return new SignatureValidityClass { Status = SignatureValidity.Untrusted, ValidationMessage = "The certificate was not valid when the document was signed." };
            }
            return new SignatureValidityClass { Status = SignatureValidity.Success, StatusIgnoreKeyValidity = 0, ValidationMessage = "The signature is valid." };
        }

        private static Dictionary<int, SignatureValidityClass> Verify(Call call, List<int> ids)
        {
            var entry = Document(call, call.Arg<int>("docID"));
            return entry.Signatures.Where(s => ids == null || ids.Contains(s.Id)).ToDictionary(s => s.Id, s => Status(entry, s));
        }

        /// <summary>The signatures part of GetEntryMetadata (never null).</summary>
        public static SignatureSummaryInfo Summary(Call call, Entry entry)
        {
            int latest = entry.Versions.Where(v => !v.IsDeleted).Select(v => v.Number).DefaultIfEmpty(0).Max();
            var signatures = entry.Signatures.Select(s => new DigitalSignatureInfo
            {
                SignatureId = s.Id,
                SignerId = s.SignerSid,
                SignerName = s.SignerName,
                Timestamp = s.Timestamp,
                TimestampString = s.Timestamp.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                Comments = s.Comment,
                HasImage = s.Image != null,
                ImageUri = s.Image == null ? null : "SignatureImage.aspx?documentId=" + entry.Id + "&signatureId=" + s.Id + "&repoName=" + Uri.EscapeDataString(entry.Repository.Name),
                DocumentVersion = s.Version,
                CertThumb = s.Thumbprint,
                IsLatestSig = s.Version == latest,
                CanDelete = CanDelete(call, s),
                CounterSigNames = "",
                CounterSigIds = "",
                CounterSignedByNames = "",
                CounterSignedByIds = "",
            }).ToArray();
            return new SignatureSummaryInfo
            {
                Signatures = signatures,
                SignatureCounts = new MultiSelectSignatureInfo { SignedDocuments = signatures.Length > 0 ? 1 : 0, SignatureCount = signatures.Length, UnsignedDocuments = signatures.Length > 0 ? 0 : 1 },
            };
        }
    }
}
