/*
 * Unlocks an entry and, on a true reply, clears IsLocked on the entry held by IEntryManager.
 * UnlockEntryWS inherits that handling unchanged and declares its own path,
 * Entry.ashx/UnlockEntry, plus an RWS handler ID.
 */
using Obnevio.Mobile.Core.Network.Rest;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;

namespace Obnevio.Mobile.Core.Network.Entry.Lock
{
    public class UnLockEntryRequest
    {
        public int entryID { get; set; }
        public string comment { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/OriginalUnlockEntry")]
    public class OriginalUnlockEntryWS : JsonWebService<UnLockEntryRequest, bool>
    {
        protected override void ParseResponseJsonData(string jsonString)
        {
            // Parses first so ResponseData holds the server's answer before the local flag is
            // cleared.
            base.ParseResponseJsonData(jsonString);
            if (this.ResponseData)
            {
                Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(RequestData.entryID).Entity.IsLocked = false;
            }
        }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/UnlockEntry")]
    [RwsHandlerId((int)RwsHandlerIdEnum.UnlockEntryRequest)]
    public class UnlockEntryWS : OriginalUnlockEntryWS
    {
    }
}
