using System;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Network.Metadata;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Metadata
{
    /// <summary>
    /// Sent to subscribers of a document's metadata when it changes. The flags tell each receiver
    /// how much of its state to rebuild.
    /// </summary>
    public class MetadataUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// A value representing what type of change took place.
        /// </summary>
        public MetadataUpdateType UpdateType { get; set; }

        /// <summary>
        /// Will tell all subscribers of metadata to reset their template fields.  Only use this if it was determined that metadata's template changed, or fields were added/removed
        /// </summary>
        public bool ResetTemplateFields { get; set; }

        /// <summary>
        /// Will tell all subscribers of metadata to reset other supplemental fields.  Only use this if it was determined that metadata's suppl fields were added/removed
        /// </summary>
        public bool ResetSupplementalFields { get; set; }

        /// <summary>
        /// These hold field ids. The flags above decide whether a receiver rebuilds its fields, and
        /// these lists say which ones were added or removed.
        /// </summary>
        public List<int> AddedSupplementalFields { get; set; }
        public List<int> RemovedSupplementalFields { get; set; }
        public Dictionary<int, List<string>> DynamicFieldValues { get; set; }

        /// <summary>
        /// Optional. It is null when the change is not tied to a specific row.
        /// </summary>
        public int? RowNumber { get; set; }

        /// <summary>
        /// Used for grouping actions, such as when doing searches when the group is unknown until the first search.
        ///
        /// Group != 0 means it should propogate to all other groups.
        /// Group==0 means it will only propogate to objects also in Group==0 (grouping is basically disabled because nobody is subscribed)
        /// 
        /// </summary>
        public int GroupId { get; set; }

        /// <summary>
        /// Null unless the change concerns one particular dynamic field.
        /// </summary>
        public int? DynamicFieldId { get; set; }

        /// <summary>
        /// All is the first member and so the default value. A new event args object reports a full
        /// update unless UpdateType is set.
        /// </summary>
        public enum MetadataUpdateType
        {
            All,
            Fields,
            DynamicFields,

        };


    }

}
