using System.Collections.Generic;
using Obnevio.Mobile.Core.Network.Rest;

namespace Obnevio.Mobile.Core.Network.Signing
{
    /// <summary>
    /// A Data structure to hold request object for the GetSignatureThumbprintSet web service call
    /// </summary>
    public class GetSignatureThumbprintSetRequest : BaseRepositoryRequest
    {
        /// <summary>
        /// Array of document entry IDs
        /// </summary>
        public int[] docIDs { get; set; }
    }

    /// <summary>
    /// Takes an array of document ids and returns a list of thumbprint strings; the property name
    /// docIDs is also the JSON field name.
    /// </summary>
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Signing.ashx/GetSignatureThumbprintSet")]
    public class GetSignatureThumbprintSetWS : JsonWebService<GetSignatureThumbprintSetRequest, List<string>>
    {
    }
}
