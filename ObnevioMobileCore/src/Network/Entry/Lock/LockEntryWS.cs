/*
 * Locks an entry through Entry.ashx/LockEntry, with an RWS handler ID. On a true reply it marks
 * the entry held by IEntryManager as locked.
 */
using Obnevio.Mobile.Core.Network.Rest;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;

namespace Obnevio.Mobile.Core.Network.Entry.Lock
{
    public class LockEntryRequest
    {
        public int entryID { get; set; }
        public string comment { get; set; }
        public bool lockEdoc { get; set; }
        public bool autoCheckout { get; set; } = false;
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/LockEntry")]
    [RwsHandlerId((int)RwsHandlerIdEnum.LockEntryRequest)]
    public class LockEntryWS : JsonWebService<LockEntryRequest, bool>
    {
        protected override void ParseResponseJsonData(string jsonString)
        {
            base.ParseResponseJsonData(jsonString);
            // Runs after the base has parsed the reply into ResponseData. The local flag changes
            // only on success, for the same entry ID that was sent.
            if (this.ResponseData)
            {
                Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(RequestData.entryID).Entity.IsLocked = true;
            }
        }
    }
}
