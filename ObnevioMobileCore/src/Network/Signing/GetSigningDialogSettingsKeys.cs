/*
 * Sends a BaseRepositoryRequest to GetSigningDialogSettingsKeys and returns the reply as a
 * string-to-string dictionary.
 */
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Signing
{
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Signing.ashx/GetSigningDialogSettingsKeys")]
    public class GetSigningDialogSettingsKeys : JsonWebService<BaseRepositoryRequest, Dictionary<string, string>>
    {
    }
}
