/*
 * Requests one sticky note's history from the listing handler; the reply gives a length and
 * entries, each with user, date, text and a date string formatted for display.
 */
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using System;

namespace Obnevio.Mobile.Core.Network.Annotation
{
    public class GetStickyNoteHistoryListingRequest : BaseRepositoryRequest
    {
        public int documentId { get; set; }
        public string strPageId { get; set; }
        public int stickyNoteId { get; set; }
    }
    public class GetStickyNoteHistoryListingResponse
    {
        public int ResultLength { get; set; }
        public StickyNoteHistoryEntry[] Result { get; set; }
    }
    [RelativePath("WebAccessMobile/WebAccessMobileService/Listing.ashx/StickyNoteHistoryListing")]
    [RwsHandlerIdAttribute(1572876)]
    public class GetStickyNoteHistoryListingWS : JsonWebService<GetStickyNoteHistoryListingRequest, GetStickyNoteHistoryListingResponse>
    {
    }
    public class StickyNoteHistoryEntry
    {
        public string User { get; set; }
        public DateTime Date { get; set; }
        public string DateString
        {
            get
            {
                // Computed on every read, so the date utility must already be registered in the
                // IoC container; ToLocalTime treats a Date of Unspecified kind as UTC.
                IDateTimeUtil DateTimeUtil = Mvx.IoCProvider.Resolve<IDateTimeUtil>();
                return DateTimeUtil.FormatDateTime(this.Date.ToLocalTime());
            }
        }
        public string Text { get; set; }
    }
}
