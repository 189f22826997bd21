using System.Linq;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Annotation
{
    /// <summary>
    ///  Abstraction of full stamp listing with all standard and custom stamps. Also includes collection of user recent stamps
    /// </summary>
    public class StampListing
    {
        /// <summary>
        /// Collection of all repository stamps. <para />
        /// </summary>
        public StampGridItem[] Stamps { get; set; }

        /// <summary>
        /// Collection of users recently accessed stamps <para />
        /// </summary>
        public ColorStampGridItem[] RecentStamps { get; set; }
    }

    /// <summary>
    ///  Abstraction of Stamp useful for simplification and normalization of response from repository
    /// </summary>
    public class StampGridItem
    {
        /// <summary>
        /// User supplied string label 
        /// </summary>
        public string StampName { get; set; }

        /// <summary>
        /// [Deprecated] Use Data1 and PublicLabel Instead <para />
        /// </summary>
        public bool IsPublic { get; set; }

        /// <summary>
        /// System provided installation specific unique repository ID to identify each stamp
        /// </summary>
        public int StampID { get; set; }


        /// <summary>
        /// Data1 is used to identify ownership <para />
        /// Valid Values are : <para />
        /// - OWN (Repository Owner) <para />
        /// - BUI (Builtin Repository administration) <para />
        /// - No Value (if part of a users personal stamp collection)
        /// - #guid:#user_id (if the stamp is a user generated stamp such as custom or recent color stamps )
        /// </summary>
        public string Data1 { get; set; }

        /// <summary>
        /// Is used to further identify ownership
        /// </summary>
        public string PublicLabel { get; set; }
    }

    /// <summary>
    /// Add Color to Base StampGridItem
    /// </summary>
    public class ColorStampGridItem : StampGridItem
    {
        /// <summary>
        /// [Optional] On Personal Recent Stamps Color is used to specifcy the precomposed color result (R,G,B as single int32)
        /// </summary>
        public int Color { get; set; }
    }
}
