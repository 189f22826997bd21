/*
 * Checks out an entry by ID with a comment via Entry.ashx/CheckoutEntry, with an RWS handler ID
 * and a bool reply. ChangeCheckOutCommentWS reuses this request type.
 */
using Obnevio.Mobile.Core.Network.Rest;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;

namespace Obnevio.Mobile.Core.Network.Entry.CICO
{
    public class CheckOutEntryRequest
    {
        public int entryID { get; set; }
        public string comment { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/CheckoutEntry")]
    [RwsHandlerId((int)RwsHandlerIdEnum.CheckOutEntryRequest)]
    public class CheckOutEntryWS : JsonWebService<CheckOutEntryRequest, bool>
    {

    }
}
