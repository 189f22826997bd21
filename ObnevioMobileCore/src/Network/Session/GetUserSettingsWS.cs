/*
 * Reads the user's form settings from a form server and deserializes the JSON reply into
 * FormUserSettings.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Form;
using System;
using System.Net.Http;
using WebServiceHelpers = MvvmCross.Mvx;

namespace Obnevio.Mobile.Core.Network.Session
{
	public class GetUserSettingsWS : BaseWebService<FormUserSettings>
	{
		public GetUserSettingsWS(string formServer) : base()
		{
            // A form server path of "/forms/" gives "/forms/usersettings/getusersettings". Without
            // the trailing slash, "forms" is replaced instead of kept.
            this.RealServerUri = new Uri(new Uri(formServer), "usersettings/getusersettings");
        }

        protected override void ParseResponseJsonData(string jsonString)
        {
            this.ResponseData = JsonConverter.DeserializeObject<FormUserSettings>(jsonString);
        }
    }
}
