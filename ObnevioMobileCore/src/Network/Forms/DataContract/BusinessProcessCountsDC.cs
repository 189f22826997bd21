/*
 * Carries four business process counts: all, published, favorite, and favorite published.
 */
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    [DataContract(Name = "businessProcessCount", Namespace = "")]
    public class BusinessProcessCountsDC
    {
        /// <summary>
        /// With EmitDefaultValue false, a null count is left out of the serialized output instead
        /// of being written as null.
        /// </summary>
        [DataMember(Name = "allBPCount", EmitDefaultValue = false)]
        public int? CountOfAllBP { get; set; }

        [DataMember(Name = "publishedBPCount", EmitDefaultValue = false)]
        public int? CountOfPublishedBP { get; set; }

        [DataMember(Name = "favoriteBPCount", EmitDefaultValue = false)]
        public int? CountOfFavoriteBP { get; set; }

        [DataMember(Name = "favoritePublishedBPCount", EmitDefaultValue = false)]
        public int? CountOfFavoritePublishedBP { get; set; }
    }
}
