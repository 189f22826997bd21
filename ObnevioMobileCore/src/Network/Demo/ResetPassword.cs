/*
 * Asks the demo API to reset a password for an email address, sent as a form field, and reads a
 * success flag with an optional error message.
 */
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Demo
{
    public class ResetPasswordRequest
    {
        public string email { get; set; }
    }
    public class ResetPasswordResponse
    {
        public bool success { get; set; }
        public string errorMessage { get; set; }
    }
    [DemoApiService]
    [IgnoreSessionTimeout]
    [RelativePath("WebAccessMobile/Demo/api/Demo/ResetPassword")]
    public class ResetPasswordWS : BaseDemoWS<ResetPasswordRequest, ResetPasswordResponse>
    {
        /// <summary>
        /// Only the email is sent, under the key email.
        /// </summary>
        protected override Dictionary<string, object> ParseRequestData()
        {
            return new Dictionary<string, object>
            {
                { "email", RequestData.email },
            };
        }
    }
}
