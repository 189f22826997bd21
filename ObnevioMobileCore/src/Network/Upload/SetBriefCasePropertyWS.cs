/*
 * Declares two services whose requests are built on ImportContextRequest, and both read a string.
 * SetBriefCasePropertyWS adds a volume, password, merge-conflict flag and parent id.
 * DestroyContextWS sends the bare context.
 */
using Obnevio.Mobile.Core.Util;
namespace Obnevio.Mobile.Core.Network.Upload
{
    /// <summary>
    /// Request for SetBriefCasePropertyWS
    /// </summary>
    public class SetBriefCaseRequest : ImportContextRequest
    {
        public Props props { get; set; }

        /// <summary>
        /// A password field sits both here and inside Props; the two are set independently.
        /// </summary>
        public string password { get; set; }
        public class Props
        {
            public string Volume { get; set; }
            public string Password { get; set; }
            public bool Mergeconfliction { get; set; }
            public int ParentId { get; set; }
        }

    }

    /// <summary>
    /// Web Service to set SetBriefCaseProperty
    /// </summary>
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/SetBriefCaseProperty")]
    public class SetBriefCasePropertyWS : JsonWebService<SetBriefCaseRequest, string>
    {
    }

    /// <summary>
    /// Web Service to Destroy import context
    /// </summary>
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/DestroyContext")]
    public class DestroyContextWS : JsonWebService<ImportContextRequest, string>
    {
    }
}
