/*
 * Declares five version-control services that share one request: entry ID, comment, and flags for
 * subfolders, tracking all documents and stopping. Three post to Entry.ashx/PutUnderVersionControl
 * and return a bool; StartNewDocVersionWS also has a handler ID. Two have only an RWS handler ID
 * and return a string. Start and stop differ only by the flags the caller sets.
 */
using Obnevio.Mobile.Core.Network.Rest;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;

namespace Obnevio.Mobile.Core.Network.Entry.CICO
{
    public class PutUnderVersionRequest
    {
        public int entryID { get; set; }
        public string comment { get; set; }
        public bool applytosubFolder { get; set; }
        public bool trackallDoc { get; set; }
        public bool isStop { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/PutUnderVersionControl")]
    public class StartNewVersionWS : JsonWebService<PutUnderVersionRequest, bool>
    {

    }

    [RwsHandlerId((int)RwsHandlerIdEnum.PutUnderVersionControlWithAttributeRequest)]
    public class StartNewVersionRWS : JsonWebService<PutUnderVersionRequest, string>
    {

    }

    [RwsHandlerId((int)RwsHandlerIdEnum.PutUnderVersionControlWithTrackAllDocumentsRequest)]
    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/PutUnderVersionControl")]
    public class StartNewDocVersionWS : JsonWebService<PutUnderVersionRequest, bool>
    {

    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/PutUnderVersionControl")]
    public class StopTrackVersionWS : JsonWebService<PutUnderVersionRequest, bool>
    {

    }

    /// <summary>
    /// Uses the same handler ID and request as StartNewVersionRWS, so only the request contents,
    /// such as isStop, separate the two calls.
    /// </summary>
    [RwsHandlerId((int)RwsHandlerIdEnum.PutUnderVersionControlWithAttributeRequest)]
    public class StopTrackVersionRWS : JsonWebService<PutUnderVersionRequest, string>
    {

    }
}
