/*
 * Builds the HTTP request for each JSON service call and chooses the body shape and headers by
 * call kind. BaseJsonWebService holds RequestData for typed replies and posts it bare.
 * JsonWebService posts demo, forms and RWS calls bare and wraps all other calls under args.
 * JsonWebServiceWithRequestVerb lets subclasses choose the verb and sets the RWS headers, and
 * PAFormsJsonWebService and BaseRwsWebService specialize it. JsonWebService<TRequest> repeats the
 * branching for calls without a typed reply.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Rest;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using System.Linq;
using System.Reflection;

namespace Obnevio.Mobile.Core.Network
{
    public class JsonWebService<TRequest, TResponse> : BaseJsonWebService<TRequest, TResponse> where TRequest : class
    {
        protected override RestRequest CreateRequestObject(System.Uri url)
        {
            // The demo test reads the DemoApiService attribute from the runtime type, so the
            // concrete service class decides; demo and forms calls go to BaseJsonWebService and
            // are posted bare with no extra headers.
            if (GetType().GetTypeInfo().GetCustomAttribute<BaseWebService.DemoApiService>() != null ||
                IsFormsApiCall)
                return base.CreateRequestObject(url);
            else if (IsRwsApiCall)
            {
                var result = new JsonRestRequest<TRequest>(url, "POST", contentType: "application/json")
                {
                    Body = RequestData,
                };
                result.Headers.Add("X-Lf-Repo-ID", Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoGUID);
                // Uri.Segments keeps a trailing slash on every segment except the last, so this
                // matches only when LoginWithDeviceType is the final path segment; only then is
                // the URL-decoded cloud session key sent as a header.
                if (url.Segments.Contains("LoginWithDeviceType"))
                    result.Headers.Add("X-Lf-Acs-SessionKey",
                        Mvx.IoCProvider.Resolve<IStringUtil>().UrlDecode(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.CloudSessionKey));
                return result;
            }
            else
            {
                // Other calls nest the data under args, e.g. a request with libraryID 5 is posted
                // as args holding libraryID 5.
                return new JsonRestRequest<RequestBody<TRequest>>(url, "POST", contentType: "application/json")
                {
                    Body = new RequestBody<TRequest>() { args = RequestData },
                };
            }
        }

        public class RequestBody<T>
        {
            public T args { get; set; }
        }
    }
    /// <summary>
    /// The verb comes from RequestVerb, and there is no demo or forms branch here: a call is either
    /// RWS with headers or wrapped under args.
    /// </summary>
    public abstract class JsonWebServiceWithRequestVerb<TRequest, TResponse> : BaseJsonWebService<TRequest, TResponse> where TRequest : class
    {
        protected abstract string RequestVerb { get; }

        protected override RestRequest CreateRequestObject(System.Uri url)
        {
            if (IsRwsApiCall)
            {
                var result = new JsonRestRequest<TRequest>(url, RequestVerb, contentType: "application/json")
                {
                    Body = RequestData,
                };
                // GetRwsAvailableHandlersWS gets only a customer id header, taken from its own
                // CustomerId; every other RWS call sends the session key, the repository id and
                // the last login profile's customer id.
                if(!((object)this is GetRwsAvailableHandlersWS))
                {
                    result.Headers.Add("X-Lf-Acs-SessionKey", Mvx.IoCProvider.Resolve<IStringUtil>().UrlDecode(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.CloudSessionKey));
                    result.Headers.Add("X-Lf-Repo-ID", Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoGUID);
                    result.Headers.Add("X-Lf-Acs-CustomerId", Mvx.IoCProvider.Resolve<ILoginProfileManager>().LastLoginProfile.CustomerId);
                }
                else
                {
                    var customerId = ((object)this as GetRwsAvailableHandlersWS).CustomerId;
                    result.Headers.Add("X-Lf-Acs-CustomerId", customerId);
                }
                
                return result;
            }
            else
            {
                return new JsonRestRequest<RequestBody<TRequest>>(url, RequestVerb, contentType: "application/json")
                {
                    Body = new RequestBody<TRequest>() { args = RequestData },
                };
            }
        }
        protected class RequestBody<T>
        {
            public T args { get; set; }
        }
    }
    public abstract class PAFormsJsonWebService<TRequest, TResponse> : JsonWebServiceWithRequestVerb<TRequest, TResponse> where TRequest : class
    {
        /// <summary>
        /// PA container calls skip the RWS test: RequestData is posted bare with RequestVerb, plus
        /// X-sessionkey and a second header whose name is the mock switch value chosen by
        /// UsePAMockData and whose value is empty.
        /// </summary>
        protected override RestRequest CreateRequestObject(System.Uri url)
        {
            var result = new JsonRestRequest<TRequest>(url, RequestVerb, contentType: "application/json")
            {
                Body = RequestData,
                Headers =
                {
                    { "X-sessionkey", Mvx.IoCProvider.Resolve<IStringUtil>().UrlDecode(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.CloudSessionKey) },
                    { Mvx.IoCProvider.Resolve<IUserSettingsManager>().UsePAMockData ? MockPA_Switch.USE_MOCK.ToString() : MockPA_Switch.USE_PA.ToString(), "" },
                },
            };
            return result;
        }
        /// <summary>
        /// Returns the same two name/value pairs as the headers, rebuilt on each call from the
        /// current session key and mock setting.
        /// </summary>
        public override System.Collections.Generic.Dictionary<string, object> GetQueryParameters()
        {
            return new System.Collections.Generic.Dictionary<string, object>()
            {
                { "X-sessionkey", Mvx.IoCProvider.Resolve<IStringUtil>().UrlDecode(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.CloudSessionKey) },
                { Mvx.IoCProvider.Resolve<IUserSettingsManager>().UsePAMockData ? MockPA_Switch.USE_MOCK.ToString() : MockPA_Switch.USE_PA.ToString(), "" },
            };
        }

        public override bool IsPAContainerApiCall => true;
    }
    public abstract class BaseRwsWebService<TRequest, TResponse> : JsonWebServiceWithRequestVerb<TRequest, TResponse> where TRequest : class
    {
        protected override RestRequest CreateRequestObject(System.Uri url)
        {
            return base.CreateRequestObject(url);
        }

        /// <summary>
        /// Forces the RWS branch of the verb-based builder, with POST as the verb; the
        /// CreateRequestObject override only forwards to the base.
        /// </summary>
        public override bool IsRwsApiCall => true;

        protected override string RequestVerb => "POST";
    }
    public class JsonWebService<TRequest> : BaseWebService where TRequest : class
    {
        public TRequest RequestData { get; set; }

        protected override RestRequest CreateRequestObject(System.Uri url)
        {
            // Demo and forms calls post bare; RWS calls add only the repository id header, with no
            // session key even for LoginWithDeviceType URLs.
            if (GetType().GetTypeInfo().GetCustomAttribute<BaseWebService.DemoApiService>() != null ||
                IsFormsApiCall)
                return new JsonRestRequest<TRequest>(url, "POST", contentType: "application/json")
                {
                    Body = RequestData,
                };
            else if (IsRwsApiCall)
            {
                return new JsonRestRequest<TRequest>(url, "POST", contentType: "application/json")
                {
                    Body = RequestData,
                    Headers =
                    {
                        { "X-Lf-Repo-ID", Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoGUID },
                    },
                };
            }
            else
            {
                return new JsonRestRequest<RequestBody<TRequest>>(url, "POST", contentType: "application/json")
                {
                    Body = new RequestBody<TRequest>() { args = RequestData },
                };
            }
        }

        private class RequestBody<T>
        {
            public T args { get; set; }
        }
    }
    /// <summary>
    /// Holds RequestData for typed-reply services and by default posts it bare with POST; the
    /// classes above override CreateRequestObject to change that.
    /// </summary>
    public class BaseJsonWebService<TRequest, TResponse> : BaseWebService<TResponse> where TRequest : class
    {
        public TRequest RequestData { get; set; }

        protected override RestRequest CreateRequestObject(System.Uri url)
        {
            return new JsonRestRequest<TRequest>(url, "POST", contentType: "application/json")
            {
                Body = RequestData,
            };
        }
    }
}
