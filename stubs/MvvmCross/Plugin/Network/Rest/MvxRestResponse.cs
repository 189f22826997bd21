// Stands in for MvvmCross 6.4: MvvmCross.Plugin.Network.Rest.MvxRestResponse (namespace MvvmCross.Plugin.Network.Rest).
using System.Net;

namespace MvvmCross.Plugin.Network.Rest
{
    public class MvxRestResponse
    {
        public string Tag { get; set; }

        public CookieCollection CookieCollection { get; set; }

        public HttpStatusCode StatusCode { get; set; }
    }
}
