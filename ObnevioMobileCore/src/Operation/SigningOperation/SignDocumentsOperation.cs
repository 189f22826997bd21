/*
 * Digitally signs a list of documents at one version with a chosen certificate, an optional
 * signature image and reason text. For each entry Start downloads the document manifest, or the
 * manifest with all existing signatures when countersigning, and checks that it is a
 * DocumentManifest XML. It then signs the manifest together with the image and reason through
 * SignManifestAsync and uploads the signature through the matching web service. A failure is
 * reported for its entry and the loop moves on. Each success is counted and triggers a
 * signature-list refresh message, and if any succeeded, one toast is shown and the certificate and
 * image are stored as last used.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Metadata;
using Obnevio.Mobile.Core.Network.Signing;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Service;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Obnevio.Mobile.Core.Operation.SigningOperation
{
    public class SignDocumentsOperation : ConcurrentOperation
    {
        public List<Entry> Entries { get; set; }

        /// <summary>
        /// The same version number is used for every entry in Entries.
        /// </summary>
        public int Version { get; set; }

        public CertificateInfo Certificate { get; set; }

        public byte[] Image { get; set; }

        public string ImageMimeType { get; set; }

        public string Reason { get; set; }

        /// <summary>
        /// Chooses the countersign web services, which fetch the manifest with all signatures and
        /// can report invalid existing signatures through ResponseData.Error.
        /// </summary>
        public bool Countersign { get; set; }

        public bool RemovePrevious { get; set; }

        /// <summary>
        /// Set by Start when at least one document was signed. When it is true at the end of Start,
        /// the certificate handle and image are saved as last used.
        /// </summary>
        public bool Succeed { get; set; }

        /// <summary>
        /// Stores the arguments on a new operation and queues it. mimeType may be null, in which
        /// case the type is detected from the image bytes at upload.
        /// </summary>
        public static SignDocumentsOperation SignDocuments(List<Entry> entries, int version, CertificateInfo certificate, byte[] image, string mimeType, string reason, bool countersign, bool removePrevious)
        {
            var operation = new SignDocumentsOperation()
            {
                Entries = entries,
                Version = version,
                Certificate = certificate,
                Image = image,
                ImageMimeType = mimeType,
                Reason = reason,
                Countersign = countersign,
                RemovePrevious = removePrevious
            };
            operation.AddToDefaultQueue();
            return operation;
        }

        /// <summary>
        /// SendAsync's result is used as a failure flag throughout: false means ResponseData is
        /// read, true means Error holds the message. manifestData stays null when a download fails,
        /// so that case ends in the empty-manifest error.
        /// </summary>
        protected override async void Start()
        {
            var numDocumentsSigned = 0;
            var certThumbPrint = Certificate.Thumbprint;
            foreach (var entry in Entries)
            {
                byte[] manifestData = null;
                if (!Countersign)
                {
                    var wsObj = new GetManifestByIdVersionWS()
                    {
                        RequestData = new GetManifestByIdVersionRequest()
                        {
                            Id = entry.Entity.EntryID,
                            Version = Version
                        }
                    };
                    if (!await wsObj.SendAsync())
                    {
                        manifestData = Convert.FromBase64String(wsObj.ResponseData);
                    }
                }
                else
                {
                    var wsObj = new GetManifestByIdVersionWithAllSigsWS()
                    {
                        RequestData = new GetManifestByIdVersionWithAllSigsRequest()
                        {
                            Id = entry.Entity.EntryID,
                            Version = Version,
                            RemovePreviousSigs = RemovePrevious,
                            CurSigThumbprint = certThumbPrint
                        }
                    };
                    if (!await wsObj.SendAsync())
                    {
                        manifestData = Convert.FromBase64String(wsObj.ResponseData);
                    }
                }

                // Empty downloads and data that is not a manifest are reported, and these entries
                // still reach the metadata refresh below.
                if (manifestData == null || manifestData.Length == 0)
                {
                    HandleError(Strings.MSG_EMPTY_DOC_MANIFEST, entry);
                }
                else if (!IsDataLFManifest(manifestData))
                {
                    HandleError(Strings.MSG_NOT_DOC_MANIFEST, entry);
                }
                else
                {
                    byte[] signatureData;
                    try
                    {
                        signatureData = await SignManifestAsync(manifestData);
                    }
                    catch (Exception e)
                    {
                        // A signing exception shows its message, and continue skips the metadata
                        // refresh for this entry.
                        HandleError(e.Message, entry);
                        continue;
                    }

                    var publicCertData = Certificate.GetPublicCertificateData();
                    // With no image the MIME type is null. Otherwise the given ImageMimeType is
                    // used, and ImageHelper detects the type from the bytes only when none was
                    // given.
                    var outputMimeType = Image == null || Image.Length == 0 ? null : ImageMimeType ?? ImageHelper.GetImageType(Image);
                    if (!Countersign)
                    {
                        // Null certificate, signature or image data is sent as an empty base64
                        // string. Method joins the key and hash algorithm names and upper-cases
                        // them, so rsa and sha256 give RSA-SHA256.
                        var wsObj = new SignDocManifestByIdVersionExWS()
                        {
                            RequestData = new SignDocManifestByIdVersionExRequest()
                            {
                                Id = entry.Entity.EntryID,
                                Version = Version,
                                PublicCertData = Convert.ToBase64String(publicCertData ?? new byte[0]),
                                ManifestSigData = Convert.ToBase64String(signatureData ?? new byte[0]),
                                SignatureComment = Reason,
                                SignatureImage = Convert.ToBase64String(Image ?? new byte[0]),
                                ImageMimeType = outputMimeType,
                                RemovePrevSigs = RemovePrevious,
                                CertThumbPrint = certThumbPrint,
                                Method = (Certificate.KeyAlgorithmName + "-" + Certificate.HashAlgorithmName).ToUpper()
                            },
                            ShouldShowAlert = false
                        };
                        if (await wsObj.SendAsync())
                        {
                            HandleError(wsObj.Error.Message, entry);
                        }
                        else
                        {
                            numDocumentsSigned++;
                            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new RefreshSignatureListMessage(this)
                            {
                                DocumentId = entry.Entity.EntryID
                            });
                        }
                    }
                    else
                    {
                        var wsObj = new SignDocManifestByIdVersionWithAllSigsExWS()
                        {
                            RequestData = new SignDocManifestByIdVersionExRequest()
                            {
                                Id = entry.Entity.EntryID,
                                Version = Version,
                                PublicCertData = Convert.ToBase64String(publicCertData ?? new byte[0]),
                                ManifestSigData = Convert.ToBase64String(signatureData ?? new byte[0]),
                                SignatureComment = Reason,
                                SignatureImage = Convert.ToBase64String(Image ?? new byte[0]),
                                ImageMimeType = outputMimeType,
                                RemovePrevSigs = RemovePrevious,
                                CertThumbPrint = certThumbPrint,
                                Method = (Certificate.KeyAlgorithmName + "-" + Certificate.HashAlgorithmName).ToUpper()
                            },
                            ShouldShowAlert = false
                        };
                        // The countersign upload can succeed yet return ResponseData.Error. That
                        // case is reported as invalid existing signatures and is not counted.
                        if (await wsObj.SendAsync())
                        {
                            HandleError(wsObj.Error.Message, entry);
                        }
                        else if (wsObj.ResponseData.Error)
                        {
                            HandleError(Strings.MSG_CANNOT_COUNTERSIGN_INVALID_SIGNATURES, entry);
                        }
                        else
                        {
                            numDocumentsSigned++;
                            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new RefreshSignatureListMessage(this)
                            {
                                DocumentId = entry.Entity.EntryID
                            });
                        }
                    }

                }
                // Whatever happened to the entry, its cached metadata, if present, is told to
                // fetch its digital signatures again.
                if (Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache.ContainsKey(entry.Entity.EntryID))
                {
                    Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache[entry.Entity.EntryID].UpdateEntryMetadata(MetadataFlags.FETCH_DIGITALSIGNATURE);
                }
                manifestData = null;
            }

            if (numDocumentsSigned > 0)
            {
                // One signed document gives the singular message, and 3 fills the formatter with
                // 3. Nothing is shown when none succeeded, since each failure has already shown
                // its own error.
                ShowToast(numDocumentsSigned == 1 ? Strings.MSG_DOC_SIGNED_SUCCESSFULLY : string.Format(Strings.MSG_DOCS_SIGNED_SUCCESSFULLY_FORMATTER, numDocumentsSigned), ToastType.Confirm, ToastDuration.Long);
                Succeed = true;
            }
            if (Succeed)
            {
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.LastUsedCertificateHandle = Certificate.Handle;
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.LastUsedSignitureImageData = Convert.ToBase64String(Image ?? new byte[0]);
            }
            IsDone = true;
        }

        /// <summary>
        /// Signs the manifest, then the image, then Reason encoded as UTF-16, and a blank reason
        /// adds no bytes. For example, a 100-byte manifest, a 20-byte image and the reason "OK" (4
        /// bytes) give 124 bytes, with the image at offset 100 and the text at 120. The same Reason
        /// and Image are sent in the upload request.
        /// </summary>
        private async Task<byte[]> SignManifestAsync(byte[] manifestData)
        {
            var signatureText = string.IsNullOrWhiteSpace(Reason) ? new byte[0] : Encoding.Unicode.GetBytes(Reason);
            var dataToSign = new byte[manifestData.Length + (Image == null ? 0 : Image.Length) + signatureText.Length];
            Buffer.BlockCopy(manifestData, 0, dataToSign, 0, manifestData.Length);
            if (Image != null && Image.Length != 0)
            {
                Buffer.BlockCopy(Image, 0, dataToSign, manifestData.Length, Image.Length);
            }
            if (signatureText.Length != 0)
            {
                Buffer.BlockCopy(signatureText, 0, dataToSign, manifestData.Length + (Image?.Length ?? 0), signatureText.Length);
            }

            return await Certificate.SignData(Certificate, dataToSign);
        }

        /// <summary>
        /// Decodes the bytes as UTF-8 XML and requires exactly one DocumentManifest element that
        /// contains at least one ElecDoc. Names are matched with no namespace, and any parse error
        /// gives false.
        /// </summary>
        private static bool IsDataLFManifest(byte[] data)
        {
            bool isManifest = false;
            try
            {
                var descendants = XDocument.Parse(Encoding.UTF8.GetString(data, 0, data.Length)).Descendants(XName.Get("DocumentManifest")).ToList();
                if (descendants.Count == 1 && descendants[0].Descendants(XName.Get("ElecDoc")).ToList().Count >= 1)
                {
                    isManifest = true;
                }
            }
            catch (Exception)
            {
                // ignored.
            }
            return isManifest;
        }

        /// <summary>
        /// Shows the message with no follow-up callback, and the loop in Start goes on to the next
        /// entry.
        /// </summary>
        private void HandleError(string errorMessage, Entry entry)
        {
            ShowError(errorMessage, null);
        }
    }

}
