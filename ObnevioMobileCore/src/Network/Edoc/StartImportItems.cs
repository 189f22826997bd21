/*
 * Defines the payload that starts an import. It carries the import options, a parent ID and
 * metadata changes to apply. ImportParameters holds the options; anything left unset serializes as
 * null, 0 or false.
 */
using Obnevio.Mobile.Core.Network.Metadata;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace Obnevio.Mobile.Core.Network.Edoc
{
    public class StartImportItems
    {
        public ImportParameters parameters { get; set; }
        public int ParentId { get; set; }
        public UpdateMetadataRequest.MetadataChanges mobileMetadata { get; set; }
    }

    [System.Serializable]
    public class ImportParameters
    {
        public string Handle { get; set; }
        public String DestName { get; set; }
        public bool BatchImport { get; set; }
        public String DestFolder { get; set; }
        public int VolumeID { get; set; }
        public bool AutoRename { get; set; }
        /// <summary>
        /// Defaults to an empty string rather than null, so an import without a comment still sends
        /// a string.
        /// </summary>
        public String VersionComment { get; set; } = "";

        public bool GenerateText { get; set; }
        public bool GeneratePages { get; set; }
        public bool IndexPages { get; set; }
        public int CheckInSourceID { get; set; }
        /// <summary>
        /// Option dictionaries take object values and stay null unless the caller creates them.
        /// </summary>
        public Dictionary<String, Object> PdfOptions { get; set; }

        public int NewVersionEntryId { get; set; }
        public bool NewVersion { get; set; }
        public string[] VersionLabel { get; set; }

        public int ClassificationLevel { get; set; }
        public Dictionary<String, Object> GeoLocationOptions { get; set; }

        public string MultiPageGroupID { get; set; }

        public string OCRLanguage { get; set; }

        /// <summary>
        /// Guid handles, separate from the string Handle, stay null unless set.
        /// </summary>
        public Guid[] MobileHandles { get; set; }

    }
}
