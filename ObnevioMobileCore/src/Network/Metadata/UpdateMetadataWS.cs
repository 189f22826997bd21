/*
 * Sends all metadata edits for one entry in one request and reads back a boolean. The request
 * nests a change set with template, version, link, field, tag and property changes plus additional
 * tokens, and the static import lets the nested change types and enums be named without their
 * prefix.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Listing;
using Obnevio.Mobile.Core.Network.Rest;
using Obnevio.Mobile.Core.Util;
using System.Collections.Generic;
using static Obnevio.Mobile.Core.Network.Metadata.UpdateMetadataRequest.MetadataChanges;

namespace Obnevio.Mobile.Core.Network.Metadata
{
    /// <summary>
    /// entryID names the one entry that all changes in metadataChanges apply to.
    /// </summary>
    public class UpdateMetadataRequest 
    {
        public int entryID
        { get; set; }

        public MetadataChanges metadataChanges
        { get; set; }

        public bool autoUnlock
        { get; set; }

        //Note: this inner class is used for JSON serialization, so changes to the member names will break it.
        //Make sure that member names are serialized as the <name>Changes counterparts in the MetadataChanges class in the Metadata namespace
        public class MetadataChanges
        {
            public bool removeTemplate { get; set; }
            /// <summary>
            /// Both travel in every request, so templateID is 0 when left unset.
            /// </summary>
            public int templateID { get; set; }

            public List<VersionChangeInfo> versionChanges { get; set; }

            public List<LinkChangeInfo> linkChanges { get; set; }

            /// <summary>
            /// Starts empty, like the tokens, tag and property collections, so edits can be added
            /// without a null check; versionChanges and linkChanges have no default and stay null
            /// until set.
            /// </summary>
            public List<FieldChange> fieldChanges { get; set; } = new List<FieldChange>();

            public Dictionary<string, object> additionalTokens { get; set; } = new Dictionary<string, object>();

            public List<TagChange> tagChanges { get; set; } = new List<TagChange>();

            public Dictionary<string, object> propertyChanges { get; set; } = new Dictionary<string, object>();

            public class FieldChange
            {
                public int fieldId { get; set; }
                public int fieldIndex { get; set; }
                public bool remove { get; set; }
                public bool removeAll { get; set; }

                public string value { get; set; }

                public int rowNumber { get; set; }
            }

            public class TagChange
            {
                public bool appliedToAll { get; set; }

                public int tagId { get; set; }

                public bool remove { get; set; }
            }

            public class VersionChangeInfo
            {
                public int versionNum { get; set; }
                public int type { get; set; }
                public string comment { get; set; }
                public string label { get; set; }
                public int ReasonID { get; set; }
            }

            public class LinkChangeInfo
            {
                public int linkId { get; set; }
                public int linkTypeID { get; set; }
                public int type { get; set; }
                public bool isSource { get; set; }
                public string description { get; set; }
                public int sourceId { get; set; }
                public int targetId { get; set; }
                public Dictionary<string, string> toSet { get; set; }
                public List<string> toRemove { get; set; }
                public bool remove { get; set; }

            }

            /// <summary>
            /// Implicit values follow declaration order: Update 0, Remove 1, Add 2.
            /// </summary>
            public enum LinkChangeType
            {
                Update,
                Remove,
                Add
            }

            /// <summary>
            /// Implicit values follow declaration order: Update 0, Remove 1, Revert 2, Add 3, so
            /// reordering changes any number cast from them.
            /// </summary>
            public enum VersionUpdateType
            {
                Update,
                Remove,
                Revert,
                Add
            }
        }
    }

    /// <summary>
    /// Returns only a boolean, with no per-change detail.
    /// </summary>
    [RelativePath("WebAccessMobile/WebAccessMobileService/Metadata.ashx/UpdateMetadata")]
    [RwsHandlerId(2424874)]
    public class UpdateMetadataWS : JsonWebService<UpdateMetadataRequest, bool>
    {
    }
}
