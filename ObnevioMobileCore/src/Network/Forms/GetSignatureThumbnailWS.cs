/*
 * Requests the current user's signature thumbnail as a SignatureDC, with the IsTriggerPublic query
 * flag fixed inside the relative path.
 */
using Obnevio.Mobile.Core.Network.Forms.DataContract;

namespace Obnevio.Mobile.Core.Network.Forms
{

    [BaseWebService.RelativePath("webapi/v1/user/current/signature/thumbnail?IsTriggerPublic=True")]
    public class GetSignatureThumbnailWS : BaseWebService<SignatureDC>
    {
        public override bool IsFormsApiCall => true;
    }
}
