/*
 * Defines the request body and web service for asking whether a form account is allowed, with the
 * service typed to send IsFormAccountAllowedRequest and read back a bool result.
 */
namespace Obnevio.Mobile.Core.Network.Session
{
    public class IsFormAccountAllowedRequest
    {
        public string username { get; set; }
        public string formserver { get; set; }
    }


    /// <summary>
    /// The attribute supplies the endpoint path relative to the service's base address.
    /// </summary>
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Connection.ashx/IsFormAccountAllowed")]
    public class IsFormAccountAllowedWS : JsonWebService<IsFormAccountAllowedRequest, bool>
    {
        private string _username;
        private string _password;
        private bool _rememberme;

        /// <summary>
        /// The credentials are only stored here; nothing in this class places them into the
        /// request.
        /// </summary>
        public IsFormAccountAllowedWS(string username, string password, bool rememberMe) : base() 
        {
            _username = username;
            _password = password;
            _rememberme = rememberMe;
        }

        /// <summary>
        /// Passes the callback straight to the base class, adding no behaviour of its own.
        /// </summary>
        override public void AddResponseCallback(ResponseCallBack callback)
        {
            base.AddResponseCallback(callback);
        }
    }
}
