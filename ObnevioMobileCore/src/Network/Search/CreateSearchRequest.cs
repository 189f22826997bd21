/*
 * Empty request base that ties every create-search service to a string response.
 */
using Newtonsoft.Json;
using MvvmCross;

namespace Obnevio.Mobile.Core.Network.Search
{
    public abstract class CreateSearchRequest
    {
    }

    public abstract class CreateSearchWS<T> : JsonWebService<T, string> where T : CreateSearchRequest
    {
    }

}
