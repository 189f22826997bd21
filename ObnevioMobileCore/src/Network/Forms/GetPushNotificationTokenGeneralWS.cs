/*
 * Sends a PushServiceRegisterRequest body to the GetPushNotificationTokenGeneral endpoint and
 * reads back a PushServiceRegisterResponse. Its only override marks the call as a forms API
 * request.
 */
using Obnevio.Mobile.Core.Network.Forms.DataContract;

namespace Obnevio.Mobile.Core.Network.Forms
{
    /// <summary>
    /// Registering the device token to the server
    /// </summary>
    [BaseWebService.RelativePath("webapi/v1/notification/GetPushNotificationTokenGeneral")]
    public class GetPushNotificationTokenGeneralWS : JsonWebService<PushServiceRegisterRequest, PushServiceRegisterResponse>
    {
        public override bool IsFormsApiCall
        {
            get
            {
                return true;
            }
        }
    }
}
