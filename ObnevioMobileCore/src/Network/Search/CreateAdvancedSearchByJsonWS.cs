/*
 * Builds an advanced search whose criteria travel as a JSON string inside the request. Callers
 * fill the request through SetAttributes, which serializes the current repository name and the
 * given attributes into jsonquery. The service then posts the request and, like every
 * create-search service, expects a string back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Search;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;
using Newtonsoft.Json;

namespace Obnevio.Mobile.Core.Network.Search
{
    public class CreateAdvancedSearchByJsonObject
    {
        public string Repository { get; set; }
        public bool RecycleBin { get; set; }
        public Dictionary<string, string>[] Attribute { get; set; }
    }

    public class CreateAdvancedSearchByJsonRequest : CreateSearchRequest
    {
        public string jsonquery { get; set; }
        public bool supportStreamedSearch { get; set; } = false;

        public String searchSyntax
        {
            get { return jsonquery; }
        }

        /// <summary>
        /// Call this before sending, because until then jsonquery and searchSyntax are null. With
        /// null attributes, Attribute stays null and RecycleBin stays false in the JSON.
        /// </summary>
        public void SetAttributes(SearchAttribute[] attributes)
        {
            var createJsonObject = new CreateAdvancedSearchByJsonObject()
            {
                Repository = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName
            };
            if (attributes != null)
            {
                createJsonObject.Attribute = attributes.Select<SearchAttribute, Dictionary<String, String>>(attr =>
                {
                    var result = attr.GetAttributes();
                    // The indexer overwrites any ID key that GetAttributes already returned, so
                    // each entry carries the attribute's own Id.
                    result["ID"] = attr.Id;
                    return result;
                }).ToArray<Dictionary<String, String>>();
            }
            this.jsonquery = JsonConvert.SerializeObject(createJsonObject);
        }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/CreateSearch.ashx/CreateAdvancedSearchbyJson")]
    [RwsHandlerId(1900546)]
    public class CreateAdvancedSearchByJsonWS : CreateSearchWS<CreateAdvancedSearchByJsonRequest>
    {
    }
}
