/*
 * Requests a push notification token from a path whose fixed query sets forceNew=false and
 * skipErrMsg=true.
 */
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.Network.Forms
{
    [BaseWebService.RelativePath("webapi/v1/notification/GetPushNotificationToken?forceNew=false&skipErrMsg=true")]
    public class PushServiceRegisterWS : BaseWebService<PushServiceRegisterResponse>
    {
        public override bool IsFormsApiCall => true;
    }
}
