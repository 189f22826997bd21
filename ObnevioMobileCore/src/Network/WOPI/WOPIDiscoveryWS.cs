/*
 * Fetches the list of Office actions from a WOPI host's discovery endpoint with a GET request. The
 * URL is absolute and built from the user's WOPI settings, not from a relative path.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Rest;
using MvvmCross;
using System;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.WOPI
{
    public class WOPIDiscoveryWS : JsonWebServiceWithRequestVerb<EmptyRequest,List<OfficeActionModel>>
    {
        public WOPIDiscoveryWS()
        {
            // The host is read once, at construction, so the WOPI settings must be set before this
            // object is created. Later changes to them do not reach an existing instance.
            AbsoluteUrl = Mvx.IoCProvider.Resolve<IUserSettingsManager>().WOPISetting.WOPIHost + "/wopihost/discovery";
            
        }

        public override bool IsWOPICall
        {
            get { return true; }
        }

        protected override RestRequest CreateRequestObject(Uri url)
        {
            return new JsonRestRequest<RequestBody<EmptyRequest>>(url, RequestVerb, "application/json")
            {
                Body = null
            };
        }

        protected override string RequestVerb => "GET";
    }


}
