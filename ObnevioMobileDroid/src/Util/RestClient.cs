using Obnevio.Mobile.Core.Network.Rest;

namespace Obnevio.Mobile.Droid.Util
{
    /// <summary>
    /// Identical to HttpRestClient.
    /// </summary>
    public class RestClient : HttpRestClient
    {
    }
}
