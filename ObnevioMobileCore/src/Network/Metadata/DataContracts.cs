/*
 * Plain data shapes for an entry's digital signatures, its links to other entries and its checkout
 * state. GetEntryMetadataResponse holds these types in its DigitalSignatures, Links and
 * CheckoutDetails properties. Only DigitalSignatureInfo carries DataContract, and its DataMember
 * names fix the camel-case keys its values map to. The other classes use names that match their
 * members.
 */
namespace Obnevio.Mobile.Core.Network.Metadata
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Mobile.Core.Model.BusinessLayer.Metadata;

    [DataContract]
    public class DigitalSignatureInfo
    {
        [DataMember(Name = "hasImage")]
        public bool HasImage { get; set; }

        [DataMember(Name = "comments")]
        public string Comments { get; set; }

        /// <summary>
        /// The time comes in two forms, a preformatted string and a DateTime, and nothing here
        /// derives one from the other.
        /// </summary>
        [DataMember(Name = "timestampString")]
        public string TimestampString { get; set; }

        [DataMember(Name = "timestamp")]
        public DateTime Timestamp { get; set; }

        [DataMember(Name = "signatureID")]
        public int SignatureId { get; set; }

        [DataMember(Name = "signerID")]
        public string SignerId { get; set; }

        [DataMember(Name = "signerName")]
        public string SignerName { get; set; }

        /// <summary>
        /// Countersignature names and ids each arrive as one string, not as a collection.
        /// </summary>
        [DataMember(Name = "counterSigNames")]
        public string CounterSigNames { get; set; }

        [DataMember(Name = "counterSigIds")]
        public string CounterSigIds { get; set; }

        [DataMember(Name = "counterSignedByNames")]
        public string CounterSignedByNames { get; set; }

        [DataMember(Name = "counterSignedByIds")]
        public string CounterSignedByIds { get; set; }

        [DataMember(Name = "documentVersion")]
        public int DocumentVersion { get; set; }

        [DataMember(Name = "certThumb")]
        public string CertThumb { get; set; }

        [DataMember(Name = "isLatestSig")]
        public bool IsLatestSig { get; set; }

        [DataMember(Name = "canDelete")]
        public bool CanDelete { get; set; }

        [DataMember(Name = "imageUri")]
        public string ImageUri { get; set; }
    }

    /// <summary>
    /// Three counts kept as public fields rather than properties, exposed through
    /// SignatureSummaryInfo.SignatureCounts.
    /// </summary>
    public class MultiSelectSignatureInfo
    {
        public int SignedDocuments;
        public int SignatureCount;
        public int UnsignedDocuments;
    }

    public class SignatureSummaryInfo
    {
        [DataMember(Name = "Signatures")]
        public DigitalSignatureInfo[] Signatures { get; set; }

        [DataMember(Name = "SignatureCounts")]
        public MultiSelectSignatureInfo SignatureCounts { get; set; }
    }

    /// <summary>
    /// One link between this entry and another: OtherEntryId and OtherEntryPath name the far end,
    /// and IsSource marks which side of the link this entry is on.
    /// </summary>
    public class EntryLinkInfo
    {
        public int Id { get; set; }
        public int OtherEntryId { get; set; }
        public string OtherEntryPath { get; set; }
        public bool IsSource { get; set; }
        public int LinkTypeId { get; set; }
        public string Description { get; set; }
        public Dictionary<string, string> Properties { get; set; }
    }

    public class CheckOutDetailInfo
    {
        public string Path { get; set; }
        public string VersionComment { get; set; }
        public string CheckoutOwner { get; set; }
        /// <summary>
        /// The checkout date is kept as text, not as a DateTime.
        /// </summary>
        public string CheckoutDate { get; set; }
    }
}
