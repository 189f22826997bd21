/*
 * Sends request data as a form-encoded POST. Key and value pairs from ParseRequestData are added
 * to InputCollection, or to a new collection when none is set. The non-generic subclass supplies
 * those pairs from a string dictionary.
 */
using Obnevio.Mobile.Core.Network.Rest;
using Obnevio.Mobile.Core.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml.Serialization;

namespace Obnevio.Mobile.Core.Network
{
    public abstract class WwwFormWebService<TRequest> : BaseWebService
    {
        public TRequest RequestData { get; set; }
        public HttpValueCollection InputCollection { get; set; }

        protected override Rest.RestRequest CreateRequestObject(Uri url)
        {
            // A supplied InputCollection is itself appended to, so building the request twice adds
            // every pair twice.
            var collection = InputCollection ?? new HttpValueCollection();
            var requestData = ParseRequestData();
            if (requestData != null)
            {
                foreach (var kvp in requestData)
                {
                    // Each value is sent as its ToString text, so a null value in the data throws
                    // here.
                    collection.Add(new HttpValue(kvp.Key, kvp.Value.ToString()));
                }
            }
            return new WwwFormRestRequest(url, "POST", "application/json")
            {
                Parameters = collection
            };
        }

        protected abstract Dictionary<string, object> ParseRequestData();
    }

    public class WwwFormWebService : WwwFormWebService<Dictionary<string, string>>
    {
        protected override Dictionary<string, object> ParseRequestData()
        {
            if (RequestData != null)
            {
                // Values are boxed as object to fit the abstract signature. A null RequestData
                // yields no form fields.
                return RequestData.ToDictionary(kvp => kvp.Key, kvp => (object)kvp.Value);
            }
            return new Dictionary<string, object>();
        }
    }
}
