/*
 * Changes an entry's check-out comment through Entry.ashx, with an RWS handler ID. It reuses the
 * entry-ID-and-comment check-out request and returns a bool.
 */
using Obnevio.Mobile.Core.Network.Rest;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;

namespace Obnevio.Mobile.Core.Network.Entry.CICO
{
    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/ChangeCheckOutComment")]
    [RwsHandlerId((int)RwsHandlerIdEnum.ChangeCheckOutCommentRequest)]
    public class ChangeCheckOutCommentWS : JsonWebService<CheckOutEntryRequest, bool>
    {

    }
}
