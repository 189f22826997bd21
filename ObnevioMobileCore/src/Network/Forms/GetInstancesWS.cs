using Obnevio.Mobile.Core.Network.Forms.DataContract;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Forms
{
    /// <summary>
    /// Get Instances in Forms Server
    /// </summary>
    [BaseWebService.RelativePath("webapi/v1/instance")]
    public class GetInstancesWS : BaseWebService<MainInstanceDCListResponse>
    {
        public string Categories { get; set; }

        /// <summary>
        /// <see cref="MainInstanceDC"/> field to select. Valid values are "*" (select all) or a comma-separated list of values.
        /// </summary>
        public string InstanceFields { get; set; }

        public int? Limit { get; set; }

        public int? Offset { get; set; }

        public string Sort { get; set; }

        public bool? FilterOr { get; set; }

        public string FilterByTitle { get; set; }
        public string FilterByBPName { get; set; }
        public string FilterByInitiatorName { get; set; }
        public string FilterByInstanceName { get; set; }
        public string FilterByStepName { get; set; }
        public string FilterByBpIds { get; set; }
        public string LastQueryTime { get; set; }
        /// <summary>
        /// TotalCount is sent as a string query value. It is unrelated to
        /// MainInstanceDCListResponse.TotalCount.
        /// </summary>
        public string TotalCount { get; set; }
        public string StartedBy { get; set; }
        public string AssignedTo { get; set; }
        public string SubmissionBy { get; set; }
        public bool? ExcludeSelfInitiator { get; set; }

        /// <summary>
        /// Defines the workers to be returned. Possible values are: none or current user
        /// </summary>
        public string WorkerMode { get; set; }

        /// <summary>
        /// <see cref="FormWorkerDC"/> field to select. Valid values are "*" (select all) or a comma-separated list of values.
        /// </summary>
        public string WorkerFields { get; set; }

        /// <summary>
        /// Defines the step executions to be returned. Possible values are: none or current user
        /// </summary>
        public string StepExecutionMode { get; set; }

        /// <summary>
        /// <see cref="StepExecutionDC"/> field to select. Valid values are "*" (select all) or a comma-separated list of values.
        /// </summary>
        public string StepExecutionFields { get; set; }

        /// <summary>
        /// Defines the worker resumes to be returned. Possible values are: none or current user
        /// </summary>
        public string WorkerResumeMode { get; set; }

        /// <summary>
        /// <see cref="WorkerResumeDC"/> field to select. Valid values are "*" (select all) or a comma-separated list of values.
        /// </summary>
        public string WorkerResumeFields { get; set; }

        public string FilterbyAssignedUsers { get; set; }

        /// <summary>
        /// Defines the submissions to be returned. Possible values are: none or current user
        /// </summary>
        public string SubmissionMode { get; set; }

        /// <summary>
        /// <see cref="SubmissionDC"/> field to select. Valid values are "*" (select all) or a comma-separated list of values.
        /// </summary>
        public string SubmissionFields { get; set; }

        /// <summary>
        /// Defines the payment histories to be returned. Possible values are: none or current user
        /// </summary>
        public string PaymentHistoryMode { get; set; }

        /// <summary>
        /// <see cref="PaymentHistoryDC"/> field to select. Valid values are "*" (select all) or a comma-separated list of values.
        /// </summary>
        public string PaymentHistoryFields { get; set; }

        /// <summary>
        /// Defines the steps in a published process to be returned. Possible values are: none or any user.
        /// </summary>
        public string StepMode { get; set; }

        /// <summary>
        /// <see cref="StepDC"/> field to select. Valid values are "*" (select all) or a comma-separated list of values.
        /// </summary>
        public string StepFields { get; set; }

        /// <summary>
        /// Specify the Dashboard ID
        /// </summary>
        public int? DashId { get; set; }

        public override bool IsFormsApiCall
        {
            get { return true; }
        }

        public override Dictionary<string, object> GetQueryParameters()
        {
            var parameters = new Dictionary<string, object>();

            AddStringParameter(parameters, "categories", Categories);
            
            AddStringParameter(parameters, "instance_fields", InstanceFields);

            AddIntegerParameter(parameters, "limit", Limit);
            AddIntegerParameter(parameters, "offset", Offset);
            
            AddStringParameter(parameters, "sort", Sort);

            // This key is spelled "FilterOr" with a capital F, unlike the other keys.
            AddBoolParameter(parameters, "FilterOr", FilterOr);

            AddStringParameter(parameters, "filterByTitle", FilterByTitle);

            AddStringParameter(parameters, "filterByBPName", FilterByBPName);

            AddStringParameter(parameters, "filterByInitiatorName", FilterByInitiatorName);

            AddStringParameter(parameters, "filterByInstanceName", FilterByInstanceName);

            AddStringParameter(parameters, "filterByStepName", FilterByStepName);

            AddStringParameter(parameters, "filterByBpIds", FilterByBpIds);

            AddStringParameter(parameters, "lastQueryTime", LastQueryTime);

            AddStringParameter(parameters, "totalCount", TotalCount);

            AddStringParameter(parameters, "startedBy", StartedBy);

            AddStringParameter(parameters, "assignedTo", AssignedTo);

            AddStringParameter(parameters, "submissionBy", SubmissionBy);

            AddStringParameter(parameters, "workerMode", WorkerMode);

            AddStringParameter(parameters, "worker_fields", WorkerFields);

            AddStringParameter(parameters, "stepExecutionMode", StepExecutionMode);

            AddStringParameter(parameters, "stepExecution_fields", StepExecutionFields);

            AddStringParameter(parameters, "workerResumeMode", WorkerResumeMode);
            
            AddStringParameter(parameters, "workerResume_fields", WorkerResumeFields);
            AddStringParameter(parameters, "filterby_assignedUsers", FilterbyAssignedUsers);

            AddStringParameter(parameters, "submissionMode", SubmissionMode);

            AddStringParameter(parameters, "submission_fields", SubmissionFields);

            AddStringParameter(parameters, "paymentHistoryMode", PaymentHistoryMode);

            AddStringParameter(parameters, "paymentHistory_fields", PaymentHistoryFields);

            AddStringParameter(parameters, "stepMode", StepMode);

            AddStringParameter(parameters, "step_fields", StepFields);

            AddBoolParameter(parameters, "excludeSelfInitiator", ExcludeSelfInitiator);

            AddIntegerParameter(parameters, "dashId", DashId);

            return parameters;
        }
    }
}
