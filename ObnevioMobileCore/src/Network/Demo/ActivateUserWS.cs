using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Demo
{
    /// <summary>
    /// Text property used in <see cref="ActivateUserWS"/>.
    /// </summary>
    public class ActivateUserRequest
    {
        /// <summary>
        /// Email used for demo experience.
        /// </summary>
        public string email { get; set; }

        /// <summary>
        /// Whether is re-sending an activation email.
        /// </summary>
        public bool isReactivate { get; set; }
    }

    /// <summary>
    /// Webservice response of sigining in to demo.
    /// </summary>
    public class ActivateUserResponse
    {
        /// <summary>
        /// Whether the sign in was successful.
        /// </summary>
        public bool success { get; set; }

        /// <summary>
        /// Whether the email is blocked from using the demo.
        /// </summary>
        public bool isBlocked { get; set; }

        /// <summary>
        /// If sucessful, login credentials for demo repository.
        /// </summary>
        public string successMessage { get; set; }

        /// <summary>
        /// If unsucessful, failure message. Either email is blocked or bad password.
        /// </summary>
        public string errorMessage { get; set; }

        /// <summary>
        /// Number of days before demo account expires.
        /// </summary>
        public int expireDays { get; set; }
    }

    /// <summary>
    /// Webservice to sign into demo server.
    /// </summary>
    [DemoApiService]
    [IgnoreSessionTimeout]
    [RelativePath("WebAccessMobile/Demo/api/Demo/ActivateUser")]
    public class ActivateUserWS : BaseDemoWS<ActivateUserRequest, ActivateUserResponse>
    {
        /// <inheritdoc/>
        protected override Dictionary<string, object> ParseRequestData()
        {
            // Only email and isReactivate are sent, under these exact keys; adding a property to
            // the request class has no effect until it is added here as well.
            return new Dictionary<string, object>()
            {
                { "email", RequestData.email },
                { "isReactivate", RequestData.isReactivate }
            };
        }
    }
}
