/*
 * Reassigns a worker resume task by sending a comment and a list of approvers to a path built from
 * Id, and expects an empty reply.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Obnevio.Mobile.Core.Network.Forms.DataContract;

namespace Obnevio.Mobile.Core.Network.Forms
{
    /// <summary>
    /// All three approver fields are optional, and the C# names user_id and team_id are sent as
    /// userId and teamId.
    /// </summary>
    [DataContract(Name = "approver")]
    public class ApproverDC
    {
        [DataMember(Name = "sid")]
        public string sid { get; set; }

        [DataMember(Name = "userId")]
        public int? user_id { get; set; }

        [DataMember(Name = "teamId")]
        public int? team_id { get; set; }
    }

    public class ReassignTaskRequest
    {
        public string Comment;

        public List<ApproverDC> approvers;
    }

    public class ReassignTaskWS : JsonWebService<ReassignTaskRequest, EmptyResponse>
    {
        public string Id { get; set; }

        public override bool IsFormsApiCall => true;

        public override string ServiceRelativePath => string.Format("webapi/v1/workerresume/{0}/reassigntask", Id);
    }
}
