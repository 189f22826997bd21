/*
 * Models one digital signature on a document, built from either of two server response shapes. The
 * constructor taking GetSignatruesByIdResponseEntry decodes the image bytes straight away. The
 * constructor taking DigitalSignatureInfo with a document id either decodes an inline data URI or
 * defers the image to a FileCacheRequest that fetches it later. Both constructors leave the
 * counter-signing lists, the certificate dictionaries and the certificate-detail strings at their
 * defaults, so other code must fill them in.
 */
using System;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Network.Metadata;
using Obnevio.Mobile.Core.Network.Signing;
using MvvmCross;
using Newtonsoft.Json;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Metadata
{
	public class DigitalSignature
	{
		public int DocumentId { get; set; }

		public int SignatureId { get; set; }

		public string SignerSid { get; set; }

		public string SignerName { get; set; }

		public byte[] ImageData { get; set; }

		public FileCacheRequest ImageRequest { get; set; }

		/// <summary>
		/// An image counts as present once a deferred request exists, even before its bytes have
		/// been fetched, or when decoded bytes are non-empty.
		/// </summary>
		public bool HasImage
		{
			get
			{
				return ImageRequest != null || (ImageData != null && ImageData.Length > 0);
			}
		}

		public string ImageMimeType { get; set; }

		public string Comments { get; set; }

		public DateTime Timestamp { get; set; }

		public string CounterSigNames { get; set; }

		public string CounterSigIds { get; set; }

		public string CounterSignedByNames { get; set; }

		public string CounterSignedByIds { get; set; }

		public int DocumentVersion { get; set; }

		public string CertThumb { get; set; }

		public bool IsLatestSig { get; set; }

		public bool CanDelete { get; set; }

		public List<CounterSignInfo> CounterSignedBy { get; set; }

		public List<CounterSignInfo> CounterSigns { get; set; }

		public Dictionary<int, string> CounterSignedByCertificates { get; set; }

		public Dictionary<int, string> CounterSignsCertificates { get; set; }

		public string IssuedToOrganization { get; set; }

		public string SubjectInformation { get; set; }

		public string IssuedByOrganization { get; set; }

		public string IssuedOn { get; set; }

		public string ExpiresOn { get; set; }

		public string ProtocolName { get; set; }

		public int KeySize { get; set; }

		public DigitalSignature()
        {
        }

        public DigitalSignature(GetSignatruesByIdResponseEntry entry)
        {
			SignatureId = entry.SignatureId;
			SignerSid = entry.SignerSid;
			SignerName = entry.SignerName;
			// entry.ImageData must be Base64 text, because Convert.FromBase64String throws on null
			// or malformed input.
			ImageData = Convert.FromBase64String(entry.ImageData);
			ImageMimeType = entry.ImageMimeType;
			Comments = entry.Comments;
			Timestamp = entry.Timestamp;
		}

        /// <summary>
        /// DocumentId and SignatureId are assigned first because the image request below reads them
        /// back through the properties, both for its cache key and for the web service call.
        /// </summary>
        public DigitalSignature(DigitalSignatureInfo entry, int documentId)
        {
			DocumentId = documentId;
			SignatureId = entry.SignatureId;
			SignerSid = entry.SignerId;
			SignerName = entry.SignerName;
			if (!string.IsNullOrWhiteSpace(entry.ImageUri))
            {
                // A server page path is matched without regard to case and is fetched on demand,
                // cached as a Temp file keyed "{DocumentId}_{SignatureId}". For example, document
                // 42 and signature 7 give the key "42_7".
                if (entry.ImageUri.ToLower().StartsWith("signatureimage.aspx"))
                {
                    ImageRequest = new FileCacheRequest(documentId, FileCacheType.Temp, $"{DocumentId}_{SignatureId}")
                    {
                        HttpRequest = new GetSignatureImageWS
                        {
                            DocumentId = DocumentId,
                            SignatureId = SignatureId
                        }
                    };
                }
                else
                {
                    // The lazy type group stops at the first comma, so
                    // "data:image/png;base64,AAAA" yields type "png;base64" and data "AAAA". A URI
                    // that does not match leaves both ImageData and ImageRequest null, so HasImage
                    // is false.
                    var match = System.Text.RegularExpressions.Regex.Match(entry.ImageUri, "data:image/(?<type>.+?),(?<data>.+)");
                    if (match.Success)
                    {
                        ImageData = Convert.FromBase64String(match.Groups["data"].Value);
                        ImageMimeType = match.Groups["type"].Value;
                    }
                }
            }
            Comments = entry.Comments;
			Timestamp = entry.Timestamp;
			CounterSigIds = entry.CounterSigIds;
			CounterSigNames = entry.CounterSigNames;
			CounterSignedByIds = entry.CounterSignedByIds;
			CounterSignedByNames = entry.CounterSignedByNames;
			IsLatestSig = entry.IsLatestSig;
			CanDelete = entry.CanDelete;
			DocumentVersion = entry.DocumentVersion;
			CertThumb = entry.CertThumb;
		}
	}
}
