/*
 * Fetches user settings from the forms server as a UserSettingsDC.
 */
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Network.Rest;

namespace Obnevio.Mobile.Core.Network.Forms
{

    [BaseWebService.RelativePath("UserSettings/GetUserSettings")]
    public class GetUserSettingsWS : BaseWebService<UserSettingsDC>
    {
        public override bool IsFormsApiCall
        {
            get
            {
                return true;
            }
        }

        public override RestRequest BuildRequest()
        {
            RestRequest request = base.BuildRequest();
            // Redirects are not followed automatically, so a redirect reply is handled as it
            // arrives instead of being replaced by the target page.
            request.AllowClientToRedirect = false;
            return request;
        }
    

        protected override void ParseResponseJsonData(string jsonString)
        {
            // Deserializes the JSON body straight into UserSettingsDC through JsonConverter.
            ResponseData = JsonConverter.DeserializeObject<UserSettingsDC>(jsonString);
        }
    }
}
