/*
 * Checks an entry back in, either in place or as a new version. The two Entry.ashx endpoints share
 * one request of entry ID, comment and upload token. Each endpoint has its own RWS handler ID and
 * a bool reply.
 */
using Obnevio.Mobile.Core.Network.Rest;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;

namespace Obnevio.Mobile.Core.Network.Entry.CICO
{
    public class CheckInEntryRequest
    {
        public int entryID { get; set; }
        public string comment { get; set; }
        public string uploadToken { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/CheckinEntry")]
    [RwsHandlerId((int)RwsHandlerIdEnum.CheckInEntryRequest)]
    public class CheckInEntryWS : JsonWebService<CheckInEntryRequest, bool>
    {

    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/CheckinEntryasNewVersion")]
    [RwsHandlerId((int)RwsHandlerIdEnum.CheckInEntryAsNewVersionRequest)]
    public class CheckinEntryasNewVersionWS : JsonWebService<CheckInEntryRequest, bool>
    {

    }

}
