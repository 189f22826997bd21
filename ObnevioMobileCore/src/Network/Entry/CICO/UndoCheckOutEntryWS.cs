/*
 * Undoes check-out for one or more entries at once, since entryID is a list. It calls
 * Entry.ashx/UndoCheckoutEntry with an RWS handler ID and reads a bool reply.
 */
using Obnevio.Mobile.Core.Network.Rest;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Entry.CICO
{
    public class UndoCheckOutEntryRequest
    {
        public List<int> entryID { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/UndoCheckoutEntry")]
    [RwsHandlerId((int)RwsHandlerIdEnum.UndoChecoutRequest)]
    public class UndoCheckOutEntryWS : JsonWebService<UndoCheckOutEntryRequest, bool>
    {

    }
}
