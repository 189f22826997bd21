/*
 * Delete request carrying the entry id and the audit reason and comment. The generic service
 * accepts derived requests, and the plain service expects a bool unwrapped from "d".
 */
namespace Obnevio.Mobile.Core.Network
{
    #region Request
    public class DeleteEntryRequest
    {
        public int entryID { get; set; }

        public int auditReasonID { get; set; }

        public string auditComment { get; set; }
    }
    #endregion

    public class DeleteEntryWS<TRequest, TResponse> : JsonWebService<TRequest, TResponse>
        where TRequest : DeleteEntryRequest
    {

    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/DeleteEntry")]
    public class DeleteEntryWS : DeleteEntryWS<DeleteEntryRequest, bool>
    
    {

    }
}
