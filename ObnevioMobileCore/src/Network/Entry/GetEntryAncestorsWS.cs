/*
 * Asks the server for the ancestors of one entry and stores them locally. After the base class
 * parses the JSON, the ancestor rows go to the entry manager, which returns a parent ID, and that
 * ID is then written onto the requested entry's own record.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Listing;
using Obnevio.Mobile.Core.Network.Rest;
using MvvmCross;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Entry
{
    public class GetEntryAncestorsRequest
    {
        public int entryID { get; set; }
    }

    public class GetEntryAncestorsResponse
    {
        public GetListingPageResponse Ancestors { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/GetEntryAncestors")]
    public class GetEntryAncestorsWS : JsonWebService<GetEntryAncestorsRequest, GetEntryAncestorsResponse>
    {
        /// <summary>
        /// Parse server response to UI friendly data structure. 
        /// </summary>
        /// <param name="jsonString"></param>
        protected override void ParseResponseJsonData(string jsonString)
        {
            // The base parse runs first because the next step reads ResponseData.Ancestors.
            base.ParseResponseJsonData(jsonString);
            var parentID = Mvx.IoCProvider.Resolve<IEntryManager>().UpdateAncestorsUsingDictionary(
                ResponseData.Ancestors.Rows);

            // Only the keys "ID" and "ParentID" are sent, so the manager updates just the entry's
            // parent link, using the ID from the request.
            var entryData = new Dictionary<string, object>()
            {
                { "ID", RequestData.entryID},
                { "ParentID", parentID }
            };

            Mvx.IoCProvider.Resolve<IEntryManager>().UpdateEntryUsingDictionary(entryData);
        }
    }
}
