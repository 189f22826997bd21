/*
 * Fetches a customer's resource list from the ACS API. While parsing the reply, it also records in
 * the shared server context whether any returned resource is a form.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Session
{
    public class GetACSResourceListWS : BaseWebService<GetResourceListResponse>
    {
        public override bool IsAcsApiCall { get { return true; } }

        public string CustomerId { set; get; }

        public string SessionKey { get; set; }

        public int ResourceTypes { get; set; }

        public override string ServiceRelativePath
        {
            get
            {
                // Values are inserted as given: CustomerId "12", ResourceTypes 3 and SessionKey
                // "k" produce "GetResourceList/12?resourceTypes=3&sessionKey=k".
                return string.Format("GetResourceList/{0}?resourceTypes={1}&sessionKey={2}", CustomerId, ResourceTypes, SessionKey);
            }
        }

        protected override void ParseResponseJsonData(string jsonString)
        {
            this.ResponseData = JsonConverter.DeserializeObject<GetResourceListResponse>(jsonString);

            var contextManager = Mvx.IoCProvider.Resolve<IContextManager>();

            // HasLegacyForms is overwritten on every parse. It is false when Items is null or
            // empty, and true once a single item's ResourceType equals the Form value.
            contextManager.ServerContext.HasLegacyForms = this.ResponseData.Items != null 
                && this.ResponseData.Items.Any(i => i.ResourceType == (int)CatalystResourceType.Form);
        }
    }

    public class GetResourceListResponse
    {
        public List<CatalystResourceData> Items { get; set; }
        public string Count { get; set; }
        public string NextPageLink { get; set; }
    }

    public class CatalystResourceData
    {
        [DataMember]
        public long CustomerID { get; set; }
        [DataMember]
        public string ID { get; set; }
        [DataMember]
        public int ResourceType { get; set; }
    }
}
