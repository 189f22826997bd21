/*
 * Uploads a batch of app logs and reads back a list of integers, attaching a hash just before the
 * request object is built.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Log
{
    public class UploadAppLogsRequest
    {
        public List<AppLog> appLogs { get; set; }
        public string hash { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/AppLog.ashx/UploadAppLogs")]
    public class UploadAppLogsWS :
        JsonWebService<UploadAppLogsRequest, List<int>>
    {
        protected override Rest.RestRequest CreateRequestObject(System.Uri url)
        {
            // Skipped for an empty batch or with no INLogUtil registered; the hash input joins the
            // first log's ID, its device ID and a keystore value as text.
            if (RequestData.appLogs.Count > 0 && Mvx.IoCProvider.CanResolve<INLogUtil>())
            {
                RequestData.hash = Mvx.IoCProvider.Resolve<INLogUtil>()
                .GetHashString(RequestData.appLogs[0].Id.ToString() + RequestData.appLogs[0].DeviceId + KeystoreUtil.RetrieveValueFromKey("valnovo_secret_key"));
            }
            return base.CreateRequestObject(url);
        }
    }
}
