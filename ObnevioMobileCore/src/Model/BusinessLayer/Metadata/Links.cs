using System.Collections.Generic;
using Obnevio.Mobile.Core.Network.Metadata;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Metadata
{
    /// <summary>
    /// Represents the linked entries of an entry.
    /// </summary>
    public class Links
    {
        /// <summary>
        /// Entry Id of this entry.
        /// </summary>
        public int EntryId
        {
            get;
            set;
        }

        /// <summary>
        /// Requests the links of the given metadata to be fetched and returns an empty list.
        /// </summary>
        /// <returns></returns>
        public List<EntryLinkInfo> GetEntryLinksList(Metadata metadata)
        {
            if (metadata != null)
            {
                // Asks for the links to be fetched, but the list returned is always new and empty.
                // Callers never get the fetched links through this return value.
                metadata.UpdateEntryMetadata(MetadataFlags.FETCH_LINKS);
            }
            return new List<EntryLinkInfo>();
        }

        public void AddOrRemoveLink(int entryID, List<UpdateMetadataRequest.MetadataChanges.LinkChangeInfo> info)
        {
        }
    }

    /// <summary>
    /// Represents a link definition.
    /// </summary>
    public class LinkDefinition
    {
        public int id { get; set; }

        public string sourceName { get; set; }

        public string targetName { get; set; }

        public string description { get; set; }

    }
}
