/*
 * Posts a briefcase token with its BriefcaseTemplateConfigureInfoList to the ResumeImportBriefcase
 * path and reads a boolean, with IsRwsApiCall overridden to true.
 */
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.Network.Upload
{
    public class ResumeImportBriefcaseItems
    {
        public string token { get; set; }
        public BriefcaseTemplateConfigureInfoList props { get; set; }
    }

    [BaseWebService.RelativePath("Import/ResumeImportBriefcase")]
    public class ResumeImportBriefcaseWS : JsonWebService<ResumeImportBriefcaseItems, bool>
    {
        public override bool IsRwsApiCall => true;
    }
}
