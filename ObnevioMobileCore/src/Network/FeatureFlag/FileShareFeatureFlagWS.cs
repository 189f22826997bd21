/*
 * Queries whether file sharing is enabled for the last logged-in customer. The request body is
 * fixed: the application name comes from the shared flag list and the toggle name is "Enabled".
 * The constructor fills it in, so callers need not, and the send adds the account ID as a query
 * parameter and uses POST.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Rest;
using MvvmCross;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.FeatureFlag
{
    public class FileShareFeatureFlagRequest
    {
        public string ApplicationName { get { return BaseFeatureFlagWS.AvailableFeatureFlags.FileShare; } }

        public string ToggleName { get { return "Enabled"; } }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/FeatureFlagHandler.ashx")]
    [RwsHandlerId(2949123)]
    public class FileShareFeatureFlagWS : JsonWebService<FileShareFeatureFlagRequest, BaseFeatureFlagResponse>
    {
        public override bool ExpectTextResponse => true;

        public FileShareFeatureFlagWS()
        {
            RequestData = new FileShareFeatureFlagRequest();
        }

        public override Dictionary<string, object> GetQueryParameters()
        {
            // Falls back to a new dictionary when the base returns null, so the account ID can
            // always be added. A last login profile must exist, or reading CustomerId throws.
            var urlParams = base.GetQueryParameters() ?? new Dictionary<string, object>();
            urlParams["accountid"] = Mvx.IoCProvider.Resolve<ILoginProfileManager>().LastLoginProfile.CustomerId;
            return urlParams;
        }

        public override RestRequest BuildRequest()
        {
            var request = base.BuildRequest();
            request.Verb = "POST";
            return request;
        }
    }
}
