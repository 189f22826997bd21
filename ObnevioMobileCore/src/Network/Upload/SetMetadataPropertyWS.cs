using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.Network.Upload
{
    /// <summary>
    /// Request for SetMetadataPropertyWS
    /// </summary>
    public class BriefcaseTemplateConfigureInfoListRequest : ImportContextRequest
    {
        /// <summary>
        /// This carries the per-item template actions and the resume token for the briefcase.
        /// </summary>
        public BriefcaseTemplateConfigureInfoList props { get; set; }
    }

    /// <summary>
    /// Web Service to set metadata property on briefcase
    /// </summary>
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/SetMetadataProperty"), BaseWebService.RwsHandlerId(3997704)]
    internal class SetMetadataPropertyWS : JsonWebService<BriefcaseTemplateConfigureInfoListRequest, string>
    {

    }
}
