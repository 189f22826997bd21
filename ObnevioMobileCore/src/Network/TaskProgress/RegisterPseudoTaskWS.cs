/*
 * Registers a pseudo operation by posting an empty request to the RegisterPseudoOperation path and
 * reading back a response whose only field is a Token string.
 */
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.Network.TaskProgress
{
    /// <summary>
    /// Web Service to register a Pseudo task
    /// </summary>
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Task.ashx/RegisterPseudoOperation")]
    public class RegisterPseudoTaskWS : JsonWebService<RegisterPseudoTaskRequest, RegisterPseudoTaskResponse>
    {

    }

    public class RegisterPseudoTaskRequest
    {
    }

    public class RegisterPseudoTaskResponse
    {
        public string Token { get; set; }
    }
}
