using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Network.Rest;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Document
{
    /// <summary>
    /// Web service request to get a Obnevio Document's page information.
    /// </summary>
    [RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/GetPageInfo")]
    public class GetPageInfoWS : JsonWebService<GetPageInfoRequest, PageInfo>
    {
    }

    /// <summary>
    /// Web service request to get a Obnevio Document's page information.
    /// </summary>
    public class GetPageInfoRequest
    {
        /// <inheritdoc cref="GetStartEndPosRequest.docID" />
        public int docID { get; set; }

        /// <summary>
        /// The page number to get information on.
        /// </summary>
        public int pagenum { get; set; }

        /// <inheritdoc cref="PageInfo.Version" />
        public int version { get; set; }
    }

    /// <summary>
    /// Web service to get a Obnevio Document's page information.
    /// </summary>
    [RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/GetAllPagesInfo")]
    [RwsHandlerId(2162743)]
    public class GetAllPagesInfoWS : JsonWebService<GetAllPagesInfoRequest, List<PageInfo>>
    {
    }

    /// <summary>
    /// Web service request to get a Obnevio Document's page information.
    /// </summary>
    public class GetAllPagesInfoRequest: BaseRepositoryRequest
    {
        /// <summary>
        /// The document ID of the document where the page is located.
        /// </summary>
        public int docID { get; set; }

        /// <summary>
        /// Version number the page information is stored with.
        /// </summary>
        public int version { get; set; }
    }
}
