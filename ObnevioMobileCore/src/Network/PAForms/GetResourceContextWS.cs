/*
 * Fetches the current account's resource contexts and maps the part of the reply under data.props
 * onto AccountResourceContexts.
 */
namespace Obnevio.Mobile.Core.Network.PAForms
{
    using System.Collections.Generic;
    using Rest;
    using Newtonsoft.Json.Linq;

    [RelativePath("bpm/api/a/accounts/MyResourceContexts")]
    [IgnoreSessionTimeout]
    public class GetResourceContextWS : BaseWebService<AccountResourceContexts>
    {
        public override bool IsPAApiCall
        {
            get
            {
                return true;
            }
        }

        protected override void ParseResponseJsonData(string jsonString)
        {
            // The body must hold a data object with a props member. Everything outside props is
            // dropped, and the keys under props map to members by name.
            var jToken = JToken.Parse(jsonString)["data"]["props"];
            this.ResponseData = jToken.ToObject<AccountResourceContexts>();
        }
    }
    
    public class AccountResourceContexts
    {
        /// <summary>
        /// Starts as an empty list, so it stays non-null when props lacks this key.
        /// </summary>
        public List<EntityReference> ResourceContexts { get; set; } = new List<EntityReference>();

        public bool ViewGlobal { get; set; }

        public bool ViewAll { get; set; }

        public bool ViewPersonal { get; set; }
    }

    public class EntityReference
    {
        public string id { get; set; }

        public string name { get; set; }

        public string teamId { get; set; }

        public string alias { get; set; }
    }
}
