/*
 * Defines the briefcase export payload, which nests its options under args, plus two smaller
 * option sets. Unless set, the export reason ID is -1, name and password are empty, and folders
 * are recursed with structure preserved. ExportBriefCaseOperationStatusForStorageExtraInfo pairs a
 * file token with a name.
 */
using System.Collections.Generic;
using Obnevio.Mobile.Core.Network.Rest;

namespace Obnevio.Mobile.Core.Network.Entry.Export
{
    public class ExportBriefCaseRequest
    {
        /// <summary>
        /// Nesting puts every option one level down under args in the serialized request.
        /// </summary>
        public ExportBriefCaseParameters args { get; set; }
    }

    public class ExportBriefCaseParameters
    {
        public List<int> Ids{ get; set; }

        public int ExportReasonID { get; set; } = -1;
        public int lsort { get; set; }

        public string Name { get; set; } = "";

        public bool ApplyPassword { get; set; }
        public string listingID { get; set; }

        public string PasswordString { get; set; } = "";

        public bool RecurseFolders { get; set; } = true;

        public bool PreserveStructure { get; set; } = true;
        public List<int> Pages { get; set; }
        public int isFolder { get; set; }
    }

    public class ExportBriefCaseOperationStatusForStorageExtraInfo
    { 
        public string filetoken { get; set; }

        public string Name { get; set; }

    }
    /// <summary>
    /// Repeats the name, password and folder options of ExportBriefCaseParameters with the same
    /// defaults, but without IDs, pages or listing data.
    /// </summary>
    public class BriefcaseExportOption
    {
        public string Name { get; set; } = "";

        public bool ApplyPassword { get; set; }

        public string PasswordString { get; set; } = "";

        public bool RecurseFolders { get; set; } = true;

        public bool PreserveStructure { get; set; } = true;
    }

}
