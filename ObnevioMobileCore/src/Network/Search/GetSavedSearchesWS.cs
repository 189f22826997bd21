/*
 * Loads the repository's saved searches and, after the base parse fills ResponseData, stores them
 * on the search manager. One service maps a plain list of names into legacy items, and the other
 * takes full items as sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;
using Newtonsoft.Json;
using Obnevio.Mobile.Core.Model.BusinessLayer.Search;

namespace Obnevio.Mobile.Core.Network.Search
{
    [RelativePath("WebAccessMobile/WebAccessMobileService/CreateSearch.ashx/GetSavedSesarches")]
    [RwsHandlerId(1900550)]
    class GetSavedSearchesWS : JsonWebService<BaseRepositoryRequest, List<String>>
    {
        protected override void ParseResponseJsonData(string jsonString)
        {
            base.ParseResponseJsonData(jsonString);

            // Each name becomes an item with Legacy set, and a null response leaves SavedSearches
            // null rather than empty.
            Mvx.IoCProvider.Resolve<ISearchManager>().SavedSearches = ResponseData?.Select(s => new SavedSearchItem() { Name = s, Legacy = true }).ToList();
        }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/CreateSearch.ashx/GetDetailedSavedSearches")]
    [RwsHandlerId(1900550)]
    class GetDetailedSavedSearchesWS : JsonWebService<BaseRepositoryRequest, List<SavedSearchItem>>
    {
        protected override void ParseResponseJsonData(string jsonString)
        {
            base.ParseResponseJsonData(jsonString);

            Mvx.IoCProvider.Resolve<ISearchManager>().SavedSearches = ResponseData;
        }
    }
}
