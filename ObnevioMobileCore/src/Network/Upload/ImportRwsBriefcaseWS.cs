/*
 * Sends a briefcase token with the target folder, volume id, auto-rename flag and an integer
 * folder conflict mode, and reads back a string. Unlike the Document.ashx services, it overrides
 * IsRwsApiCall to true.
 */
namespace Obnevio.Mobile.Core.Network.Upload
{
    public class ImportBriefcaseItems
    {
        public string token { get; set; }
        public string entryFolder { get; set; }
        public int volumeId { get; set; }
        public bool autoRename { get; set; }
        public int folderConflictCheck { get; set; }
    }

    /// <summary>
    /// Starts importing a briefcase which had been created previously.
    /// </summary>
    [BaseWebService.RelativePath("Import/ImportBriefcase")]
    public class ImportRwsBriefcaseWS : JsonWebService<ImportBriefcaseItems, string>
    {
        public override bool IsRwsApiCall => true;
    }
}
