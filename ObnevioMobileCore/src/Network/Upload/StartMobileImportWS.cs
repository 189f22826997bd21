/*
 * Posts an import token to StartMobileImport with the target volume name, parent folder, document
 * id and name, image and text generation flags and a new-version flag, then reads a string;
 * IsRwsApiCall is overridden to true.
 */
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.Network.Upload
{
    public class StartMobileImportItems
    {
        public string token { get; set; }
        public string volumeName { get; set; }
        public int parentId { get; set; }
        public int DocumentId { get; set; }
        public bool GenerateImages { get; set; }
        public bool GenerateTexts { get; set; }
        public bool SaveAsNewVersion { get; set; }
        public string DocumentName { get; set; }
    }

    [BaseWebService.RelativePath("Import/StartMobileImport")]
    public class StartMobileImportWS : JsonWebService<StartMobileImportItems, string>
    {
        public override bool IsRwsApiCall => true;
    }
}
