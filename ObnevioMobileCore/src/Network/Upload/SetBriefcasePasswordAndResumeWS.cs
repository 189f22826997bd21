/*
 * Posts a briefcase token and password to the SetBriefcasePasswordAndResume path; it declares no
 * response type and overrides IsRwsApiCall to true.
 */
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.Network.Upload
{
    public class SetBriefcasePasswordAndResumeItems
    {
        public string token { get; set; }
        public string password { get; set; }
    }

    [BaseWebService.RelativePath("Import/SetBriefcasePasswordAndResume")]
    public class SetBriefcasePasswordAndResumeWS : JsonWebService<SetBriefcasePasswordAndResumeItems>
    {
        public override bool IsRwsApiCall => true;
    }
}
