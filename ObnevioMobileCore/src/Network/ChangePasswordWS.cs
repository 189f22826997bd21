/*
 * Posts a username with the old and new passwords to the change-password endpoint, using the
 * one-type JsonWebService, which has no typed reply.
 */
using static Obnevio.Mobile.Core.Network.BaseWebService;

namespace Obnevio.Mobile.Core.Network
{
    public class ChangePasswordRequest
    {
        public string username { get; set; }
        public string oldpassword { get; set; }
        public string newpassword { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Connection.ashx/ChangePassword")]
    public class ChangePasswordWS : JsonWebService<ChangePasswordRequest>
    {
    }
}
