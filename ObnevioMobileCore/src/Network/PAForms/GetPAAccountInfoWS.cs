/*
 * Fetches the current account and pulls the user id out of the raw response text, storing it in
 * user settings.
 */
namespace Obnevio.Mobile.Core.Network.PAForms
{
    using System.Text.RegularExpressions;
    using Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
    using Rest;
    using MvvmCross;

    [RelativePath("bpm/api/a/accounts/me")]
    [IgnoreSessionTimeout]
    public class GetPAAccountInfoWS : BaseWebService
    {
        public override bool IsPAApiCall
        {
            get
            {
                return true;
            }
        }

        protected override void HandleStream(RestResponse response)
        {
            base.HandleStream(response);
            // Extraction is skipped on an error or a null body, and PAUserId then keeps any
            // earlier value.
            if (HasError == false && ResponseData != null)
            {
                // Captures the text after the first "id":" up to the next quote, wherever it sits.
                // For {"id":"a1"}, PAUserId becomes a1. A space after the colon gives no match.
                var regex = new Regex(@"\""id\"":\""([^\""]+)");
                var m = regex.Match(ResponseData);
                if (m.Success)
                {
                    var userSettings = Mvx.IoCProvider.Resolve<IUserSettingsManager>();
                    userSettings.PAUserId = m.Groups[1].Value;
                }
            }
        }
    }
}
