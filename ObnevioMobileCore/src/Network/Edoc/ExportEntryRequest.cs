/*
 * Defines the full set of export parameters and the RWS API call at Export/GetExportStatus, which
 * takes a token and returns an ExportStatus.
 */
using Obnevio.Mobile.Core.Network.Rest;
using System;

namespace Obnevio.Mobile.Core.Network.Edoc
{
    /// <summary>
    /// The caller fills only the options it needs. Unset int fields serialize as 0, bool fields as
    /// false, and arrays and strings as null.
    /// </summary>
    public class ExportEntryRequest
    {

        public ExportType ExportType { get; set; }
        public int[] EntryIds { get; set; }

        public int[] EntryVersions { get; set; }

        public string[] Pages { get; set; }

        public int[] Formats { get; set; }

        public string Password { get; set; }

        public string[] Watermarks { get; set; }

        public string Subview { get; set; }

        public string SearchHandle { get; set; }

        public string ReportFormat { get; set; }

        public string ReportColumns { get; set; }

        public string ExpFolderEdocOpt { get; set; }

        public string ExpFolderPdfOpt { get; set; }
        public string ExpFolderImageOpt { get; set; }

        /// <summary>
        /// ParentFolderId has no default other than 0, so a folder export has to set it explicitly.
        /// </summary>
        public int ParentFolderId { get; set; }

        public string SearchString { get; set; }

        public string SortColumn { get; set; }

        public string ListingFilter { get; set; }

        public Boolean Subfolders { get; set; }

        public Boolean SortAsc { get; set; }

        public String OptToken { get; set; }

        public int Loc { get; set; }

        public Boolean ForceRMData { get; set; }

        public int CompressionQuality { get; set; }

        public Boolean Print { get; set; }
    }

    [RelativePath("Export/GetExportStatus")]
    public class GetExportStatusWS : JsonWebService<TokenParameter, ExportStatus>
    {
        public override bool IsRwsApiCall { get { return true; } }
    }
}
