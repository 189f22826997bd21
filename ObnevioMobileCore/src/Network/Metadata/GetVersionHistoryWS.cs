using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Rest;
using Obnevio.Mobile.Core.Util;
using MvvmCross.Base;
using MvvmCross.Navigation;
using System;
using System.Linq;

namespace Obnevio.Mobile.Core.Network.Metadata
{
    /// <summary>
    /// Property names are lower camel case on purpose, because they are sent as the JSON parameter
    /// names.
    /// </summary>
    public class GetVersionHistoryRequest
    {
        public string repository { get; set; }

        public int docID { get; set; }

        //Passing true for this parameter will cause the versioning service to count pages
        //if page counts are not already recorded for the versions. This may slow down the
        //service call.
        public bool loadPageInfo { get; set; }

        /// <summary>
        /// This is a combination of flags from GetMetadataFlags using bitwise OR.
        /// </summary>
        public int metadataFlags { get; set; }
    }

    /// <summary>
    /// One element of the array the version history call returns, one per version.
    /// </summary>
    public class GetVersionHistoryResponseItem
    {
        public int VersionNumber { get; set; }
        public string CreatorName { get; set; }
        /// <summary>
        /// CreateDate is parsed as a DateTime, while FriendlyCreateDate is kept as the server's
        /// display text.
        /// </summary>
        public DateTime CreateDate { get; set; }
        public string FriendlyCreateDate { get; set; }
        public string Labels { get; set; }
        public string Comment { get; set; }
        public string Signatures { get; set; }
        public string VersioningChangesString { get; set; }
        public bool IsDeleted { get; set; }
        public int SignatureCount { get; set; }
        public int ImagePages { get; set; }
        public int TextPages { get; set; }
        /// <summary>
        /// A long rather than a bool, so keep the type wide enough for whatever the server sends.
        /// </summary>
        public long HasEDocFile { get; set; }
        public string EdocExt { get; set; }
    }

    /// <summary>
    /// Internal, unlike most services here, so only this assembly can call it directly.
    /// </summary>
    [RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/GetVersionHistories")]
    [RwsHandlerId(2490384)]
    class GetVersionHistoryWS : JsonWebService<GetVersionHistoryRequest, GetVersionHistoryResponseItem[]>
    {
    }
}
