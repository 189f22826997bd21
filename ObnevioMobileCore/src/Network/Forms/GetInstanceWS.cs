using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using MvvmCross;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms
{
    /// <summary>
    /// Response envelope for a list of instances. TotalCount is nullable, so it stays null if the
    /// server leaves it out.
    /// </summary>
    [DataContract(Name = "mainInstanceResponse", Namespace = "")]
    public class MainInstanceDCListResponse
    {
        [DataMember(Name = "totalCount", Order = 0)]
        public int? TotalCount
        {
            get;
            set;
        }

        [DataMember(Name = "instances", Order = 1)]
        public List<MainInstanceDC> MainInstanceDCList
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Fetches a single instance. ServiceRelativePath overrides the path in the attribute and adds
    /// Id to it.
    /// </summary>
    [BaseWebService.RelativePath("webapi/v1/instance")]
    public class GetInstanceWS : BaseWebService<MainInstanceDC>
    {
        public int Id
        {
            get;
            set;
        }

        /// <summary>
        /// <see cref="MainInstanceDC"/> field to select. Valid values are "*" (select all) or a comma-separated list of values.
        /// </summary>
        public string InstanceFields
        {
            get;
            set;
        }

        /// <summary>
        /// Defines the workers to be returned. Possible values are: none, current user, any user
        /// </summary>
        public string WorkerMode
        {
            get;
            set;
        }

        /// <summary>
        /// <see cref="FormWorkerDC"/> field to select. Valid values are "*" (select all) or a comma-separated list of values.
        /// </summary>
        public string WorkerFields
        {
            get;
            set;
        }

        /// <summary>
        /// Defines the step executions to be returned. Possible values: none, current user, any user
        /// </summary>
        public string StepExecutionMode
        {
            get;
            set;
        }

        /// <summary>
        /// <see cref="StepExecutionDC"/> field to select. Valid values are "*" (select all) or a comma-separated list of values.
        /// </summary>
        public string StepExecutionFields
        {
            get;
            set;
        }

        /// <summary>
        /// Defines the completed worker resumes ((worker resume status is either completed or closed by the initiator)  performed by the current user to be returned. Possible values are: none, current user, any user
        /// </summary>
        public string CompletedWorkerResumeMode
        {
            get;
            set;
        }

        /// <summary>
        /// <see cref="WorkerResumeDC"/> field to select. Valid values are "*" (select all) or a comma-separated list of values.
        /// </summary>
        public string CompletedWorkerResumeFields
        {
            get;
            set;
        }

        /// <summary>
        /// Defines the worker resumes to be returned. Possible values are: none, current user, any user
        /// </summary>
        public string WorkerResumeMode
        {
            get;
            set;
        }

        /// <summary>
        /// <see cref="WorkerResumeDC"/> field to select. Valid values are "*" (select all) or a comma-separated list of values.
        /// </summary>
        public string WorkerResumeFields
        {
            get;
            set;
        }

        public string WorkerResumeStatus
        {
            get;
            set;
        }

        public string FilterbyAssignedUsers
        {
            get;
            set;
        }

        /// <summary>
        /// Defines the submissions to be returned. Possible values are: none, current user, any user
        /// </summary>
        public string SubmissionMode
        {
            get;
            set;
        }

        /// <summary>
        /// <see cref="SubmissionDC"/> field to select. Valid values are "*" (select all) or a comma-separated list of values.
        /// </summary>
        public string SubmissionFields
        {
            get;
            set;
        }

        /// <summary>
        /// Defines the payment histories to be returned. Possible values are: none, current user, any user
        /// </summary>
        public string PaymentHistoryMode
        {
            get;
            set;
        }

        /// <summary>
        /// <see cref="PaymentHistoryDC"/> field to select. Valid values are "*" (select all) or a comma-separated list of values.
        /// </summary>
        public string PaymentHistoryFields
        {
            get;
            set;
        }

        /// <summary>
        /// Defines the steps in a published business process to be returned. Possible values are: none or any user.
        /// </summary>
        public string StepMode
        {
            get;
            set;
        }

        /// <summary>
        /// <see cref="StepDC"/> field to select. Valid values are "*" (select all) or a comma-separated list of values.
        /// </summary>
        public string StepFields
        {
            get;
            set;
        }

        public override string ServiceRelativePath
        {
            get
            {
                return string.Format("webapi/v1/instance/{0}", Id);
            }
        }

        public override bool IsFormsApiCall
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Whether AddStringParameter and AddIntegerParameter skip empty values is decided by
        /// BaseWebService. The dictionary's key spellings must match the server's exactly.
        /// </summary>
        public override Dictionary<string, object> GetQueryParameters()
        {
            var parameters = new Dictionary<string, object>();

            AddStringParameter(parameters, "instance_fields", InstanceFields);

            AddStringParameter(parameters, "workerMode", WorkerMode);
            AddStringParameter(parameters, "worker_fields", WorkerFields);

            AddStringParameter(parameters, "stepExecutionMode", StepExecutionMode);
            // This key is "step_execution_fields", whereas GetInstancesWS sends
            // "stepExecution_fields" for the same option.
            AddStringParameter(parameters, "step_execution_fields", StepExecutionFields);

            AddStringParameter(parameters, "completedWorkerResumeMode", CompletedWorkerResumeMode);
            AddStringParameter(parameters, "completedWorkerResume_fields", CompletedWorkerResumeFields);

            AddStringParameter(parameters, "workerResumeMode", WorkerResumeMode);
            AddStringParameter(parameters, "workerResume_fields", WorkerResumeFields);
            
            AddStringParameter(parameters, "workerResumeStatus", WorkerResumeStatus);
            AddStringParameter(parameters, "filterby_assignedUsers", FilterbyAssignedUsers);

            AddStringParameter(parameters, "submissionMode", SubmissionMode);
            AddStringParameter(parameters, "submission_fields", SubmissionFields);

            AddStringParameter(parameters, "paymentHistoryMode", PaymentHistoryMode);
            AddStringParameter(parameters, "paymentHistory_fields", PaymentHistoryFields);

            AddStringParameter(parameters, "stepMode", StepMode);
            AddStringParameter(parameters, "step_fields", StepFields);

            AddStringParameter(parameters, "dashboardType", DashboardType);

            // A ProcessId of zero or below is treated as unset and is not sent.
            if(ProcessId > 0)
            {
                AddIntegerParameter(parameters, "processId", ProcessId);
            }

            // stepId is sent only when the user settings report a forms version of 10.4 or later.
            // Older servers never receive the parameter.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormsVersion104AndUp)
            {
                // StepId is nullable and is passed on as it is.
                AddIntegerParameter(parameters, "stepId", StepId);
            }

            return parameters;
        }

        public string DashboardType
        {
            get;
            set;
        }

        public int? StepId
        {
            get;
            set;
        }

        public int ProcessId
        {
            get;
            set;
        }
    }
}
