/*
 * Polls a versioning job by Guid token, reading states, percent complete, an error message and an
 * untyped result. That service has only an RWS handler ID and no relative path. The file also
 * declares a parameterless call to Connection.ashx/MakeAvailableForSharing that returns a string.
 */
using Obnevio.Mobile.Core.Network.Rest;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using System;

namespace Obnevio.Mobile.Core.Network.Entry.CICO
{
    public class GetVersioningProgressRequest
    {
        public Guid token { get; set; }
    }

    public partial class GetVersioningProgressResponse
    {
        public int BaseState { get; set; }
        public int PercentComplete { get; set; }
        public int State { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Typed as object, so callers must cast or re-read whatever the deserializer produced.
        /// </summary>
        public object Result { get; set; }

    }

    [RwsHandlerId((int)RwsHandlerIdEnum.GetVersioningProgressRequest)]
    public class GetVersioningProgressWS : JsonWebService<GetVersioningProgressRequest, GetVersioningProgressResponse>
    {

    }


    [RelativePath("WebAccessMobile/WebAccessMobileService/Connection.ashx/MakeAvailableForSharing")]
    public class MakeAvailableForSharingWS : JsonWebService<EmptyRequest, string>
    {
    }

}
