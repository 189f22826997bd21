/*
 * Reads the ACS globalization settings, both the effective and the user-set language, locale and
 * time zone. As an ACS call, its base address comes from ServerContext.ACSBaseUrl and its reply is
 * read bare. Its failures skip the session timeout queue.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using System;

namespace Obnevio.Mobile.Core.Network
{
    #region Response
    public class GetAcsGlobalizationSettingsResponse
    {
        public string EffectiveLanguage { get; set; }

        public string EffectiveLocale { get; set; }

        public string EffectiveTimeZone { get; set; }

        public string Language { get; set; }

        public string Locale { get; set; }

        public string TimeZone { get; set; }
    }
    #endregion

    [IgnoreSessionTimeout]
    [RelativePath("globalization/setting")]
    public class GetAcsGlobalizationSettingsWS : BaseWebService<GetAcsGlobalizationSettingsResponse>
    {
        public override bool IsAcsApiCall => true;

        public override Rest.RestRequest BuildRequest()
        {
            var request = base.BuildRequest();
            // BuildRequest runs again on each send, so every retry also carries the URL-decoded
            // cloud session key.
            request.Headers["X-Lf-Acs-SessionKey"] = Mvx.IoCProvider.Resolve<IStringUtil>().UrlDecode(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.CloudSessionKey);
            return request;
        }
    }
}
