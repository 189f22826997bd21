/*
 * Polls the server for an import's completion by posting its import token and deserialising an
 * ImportProgress. ImportProgress carries the import state, percentages, errors, warnings and
 * password or metadata flags. It also inherits a base state, a fatal error message and a retry
 * count from AsyncOperationStatus. The service marks itself as an RWS API call.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;

namespace Obnevio.Mobile.Core.Network.Upload
{
    public class CheckCompletionStatusItems
    {
        public string importToken { get; set; }
    }

    /// <summary>
    /// Public fields rather than properties, so the response maps straight onto them.
    /// </summary>
    public class ImportProgress : AsyncOperationStatus
    {
        public Import_State importState;
        public int completion;
        public int fileImportEntryId;
        public string errMessage;
        public string alertMessage;
        public int importedEntryId;
        public bool extractedText;
        public bool needPassword;

        public bool metadataError;
        public int WarningCount;

        public bool HasWarningLog;

        public int PercentComplete;

        public int secondaryProgress;
        public bool beginStartTemplates;

        public string PdfImportToken;
        public BriefcaseTemplateConfigureInfoList TemplateMatchList;
    }

    /// <summary>
    /// Shared base for polled asynchronous statuses. It holds the fields common to every such
    /// result.
    /// </summary>
    public abstract class AsyncOperationStatus
    {
        public AsynchronousBaseClass_State BaseState { get; set; }
        public string CatastrophicErrorMessage { get; set; }
        public int RetryAttemptCount { get; set; }
    }

    [RelativePath("Import/CheckCompletionStatus")]
    public class CheckCompletionStatusWS : JsonWebService<CheckCompletionStatusItems, ImportProgress>
    {
        public override bool IsRwsApiCall
        {
            get
            {
                return true;
            }
        }
    }
}
