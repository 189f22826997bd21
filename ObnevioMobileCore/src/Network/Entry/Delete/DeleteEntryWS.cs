/*
 * Declares a single-entry delete payload with an audit reason and comment. It also declares an
 * async delete service at Entry.ashx/DeleteEntryAsync, whose generic base constrains the request
 * type to DeleteEntryRequest and returns a string.
 */
using Obnevio.Mobile.Core.Network.Rest;
using System;

namespace Obnevio.Mobile.Core.Network.Entry.Delete
{
    public class DeleteEntryAsyncRequest
    {
        public int entryID { get; set; }
        public int auditReasonID { get; set; }
        public string auditComment { get; set; }
    }

    public class DeleteEntryAsyncWS<TRequest,String> : JsonWebService<TRequest,String>
        where TRequest : DeleteEntryRequest
    {

    }
    

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/DeleteEntryAsync")]
    public class DeleteEntryAsyncWS : DeleteEntryAsyncWS<DeleteEntryRequest,string>
    {
    }
}
