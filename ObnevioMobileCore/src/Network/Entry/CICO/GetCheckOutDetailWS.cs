/*
 * Asks Entry.ashx/GetCheckOutDetail, with an RWS handler ID, for an entry's check-out path,
 * version comment, owner and date.
 */
using Obnevio.Mobile.Core.Network.Rest;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;

namespace Obnevio.Mobile.Core.Network.Entry.CICO
{
    public class GetCheckOutDetailRequest
    {
        public int entryID { get; set; }
    }

    public class GetCheckOutDetailResponse
    {
        public string Path { get; set; }
        public string VersionComment { get; set; }
        public string CheckoutOwner { get; set; }
        /// <summary>
        /// The date arrives as a string and is not parsed here.
        /// </summary>
        public string CheckoutDate { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/GetCheckOutDetail")]
    [RwsHandlerId((int)RwsHandlerIdEnum.GetCheckOutDetailRequest)]
    public class GetCheckOutDetailWS : JsonWebService<GetCheckOutDetailRequest, GetCheckOutDetailResponse>
    {

    }
}
