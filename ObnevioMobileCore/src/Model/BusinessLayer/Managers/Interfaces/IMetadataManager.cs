using System.Collections.Concurrent;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Metadata;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces
{
    /// <summary>
    /// Contract for cached metadata and for the repository's link type definitions.
    /// </summary>
    public interface IMetadataManager
    {
        /// <summary>
        /// Whether link type is downloading
        /// </summary>
        bool LinkTypesDownloadProgress { get; set; }

        /// <summary>
        /// When link type information is available
        /// </summary>
        event System.EventHandler LinkTypesDownloadComplete;

        /// <summary>
        /// Stores metadata
        /// </summary>
        ConcurrentDictionary<int, Model.BusinessLayer.Metadata.Metadata> MetadataCache { get; }

        /// <summary>
        /// Stores link types and definitions
        /// </summary>
        Dictionary<int, LinkDefinition> LinkTypes { get; set; }

        /// <summary>
        /// Get link definitions for current repositroym online only
        /// </summary>
        /// <param name="shouldShowError">Should toast for error</param>
        void GetAllLinkDefinitions(bool shouldShowError = false);
    }
}
