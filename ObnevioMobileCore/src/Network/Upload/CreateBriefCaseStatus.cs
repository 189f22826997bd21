
/*
 * Settable data holder for the server's answer when a briefcase is created; Metadata uses the same
 * template list type as ImportProgress.TemplateMatchList.
 */
namespace Obnevio.Mobile.Core.Network.Upload
{
    public class CreateBriefCaseStatus
    {
        public bool Mergeconfliction { get; set; }
        public int ParentFolderId { get; set; }
        public string DocumentName { get; set; }
        public string Volume { get; set; }
        public bool RequirePassword { get; set; }
        public bool PasswordFailure { get; set; }
        public string OperationType { get; set; }
        public BriefcaseTemplateConfigureInfoList Metadata { get; set; }
    }
}
