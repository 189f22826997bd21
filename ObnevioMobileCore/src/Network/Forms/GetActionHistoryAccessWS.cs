using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms
{
    [DataContract(Name = "actionHistoryAccess", Namespace = "")]
    public class ActionHistoryAccessResponse
    {
        [DataMember(Name = "actionHistoryAccess")]
        public bool ActionHistoryAccess { get; set; }
    }

    /// <summary>
    /// Asks whether the user may see the action history of an instance at the given step.
    /// </summary>
    [BaseWebService.RelativePath("webapi/v1/instance/actionhistoryaccess")]
    public class GetActionHistoryAccessWS : BaseWebService<ActionHistoryAccessResponse>
    {
        public int? StepId { get; set; }

        public int InstanceId { get; set; }

        /// <summary>
        /// -1 when the process is unknown; it is then not sent.
        /// </summary>
        public int ProcessId { get; set; }

        public override bool IsFormsApiCall => true;

        public override Dictionary<string, object> GetQueryParameters()
        {
            var parameters = new Dictionary<string, object>();
            AddIntegerParameter(parameters, "stepId", StepId);
            parameters["instanceId"] = InstanceId;
            if (ProcessId > 0)
            {
                parameters["processId"] = ProcessId;
            }
            return parameters;
        }
    }
}
