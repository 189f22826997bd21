using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;

namespace Obnevio.Mobile.Core.Network.Annotation
{
    /// <summary>
    /// Get a list of user defined and Obnevio default stamps.
    /// </summary>
    [RelativePath("WebAccessMobile/WebAccessMobileService/Annotation.ashx/GetStampListing")]
    [RwsHandlerIdAttribute(1048594)]
    public class GetStampListingWS : JsonWebService<GetStampListingRequest, GetStampListingResponse>
    {
    }
    /// <summary>
    /// Sends no fields.
    /// </summary>
    public class GetStampListingRequest
    {
    }
    /// <summary>
    /// Either array may be null when the server leaves it out.
    /// </summary>
    public class GetStampListingResponse
    {
        /// <summary>
        /// List of stamps.
        /// </summary>
        public StampGridItem[] Stamps { get; set; }
        /// <summary>
        /// Recently used stamps.
        /// </summary>
        public ColorStampGridItem[] RecentStamps { get; set; }
    }
}
