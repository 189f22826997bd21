/*
 * Sends briefcase export options to Export/SetBriefcaseExportOptions as an RWS API call and reads
 * a string. The options are download name, password, signing, recursion and structure.
 */
using Obnevio.Mobile.Core.Network.Rest;
using System;

namespace Obnevio.Mobile.Core.Network.Entry.Export
{
    public class SetBriefcaseExportOptionsParams
    {

        public string DownloadName { get; set; }

        public bool ApplyPassword { get; set; }

        public string PasswordString { get; set; }
        public bool SignAfterExport { get; set; }
        public bool RecurseFolders { get; set; }
        /// <summary>
        /// PreserverStructre is serialized under that spelling and defaults to true; the other
        /// bools default to false.
        /// </summary>
        public bool PreserverStructre { get; set; } = true;
    }

    [RelativePath("Export/SetBriefcaseExportOptions")]
    public class SetBriefcaseExportOptionsWS : JsonWebService<SetBriefcaseExportOptionsParams, String>
    {
        public override bool IsRwsApiCall { get { return true; } }
    }
}
