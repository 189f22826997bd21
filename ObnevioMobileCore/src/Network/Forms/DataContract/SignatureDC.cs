using System;
using System.Runtime.Serialization;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    #region Signature
    /// <summary>
    /// A Forms signature data contract.
    /// </summary>
    [DataContract(Name = "signature")]
    public class SignatureDC
    {
        /// <summary>
        /// Gets the type of the data.
        /// </summary>
        [DataMember(Name = "typeName", Order = 0)]
        public string TypeName { get; set; }
        /// <summary>
        /// Gets the data URL of the signature image.
        /// </summary>
        [DataMember(Name = "dataUrl", Order = 1)]
        public string DataUrl { get; set; }
        /// <summary>
        /// The JSON name "signatureFont" differs from the property name TypeFont. Null when no
        /// typed font is chosen.
        /// </summary>
        [DataMember(Name = "signatureFont", Order = 2)]
        public SignatureFont? TypeFont { get; set; }
        /// <summary>
        /// Tells what type(s) of signature the user has saved. This is used to tell the UI what signature type to display by default.
        /// </summary>
        [DataMember(Name = "signatureType", Order = 3)]
        public SignatureType? SignatureType { get; set; }
        /// <summary>
        /// Nullable, so "not sent" stays apart from false.
        /// </summary>
        [DataMember(Name = "neverSaved", Order = 4)]
        public Nullable<bool> NeverSaved { get; set; }
        /// <summary>
        /// Nullable, so "not sent" stays apart from false.
        /// </summary>
        [DataMember(Name = "isAuthenticated", Order = 5)]
        public Nullable<bool> IsAuthenticated { get; set; }
        /// <summary>
        /// The thumbnail of the TypeText.
        /// </summary>
        [DataMember(Name = "thumbnail", Order = 6)]
        public string Thumbnail { get; set; }
        /// <summary>
        /// A list of thumbnails corresponding to the FontList.
        /// </summary>
        [DataMember(Name = "fontThumbnailList", Order = 7)]
        public string[] FontThumbnailList { get; set; }
    }
    #endregion Signature
}
