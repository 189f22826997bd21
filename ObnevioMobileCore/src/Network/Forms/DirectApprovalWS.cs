/*
 * Defines the body for a FORMS direct approval: resume ids and an action, named resumeIds and
 * action by DataMember. The endpoint path comes from the attribute, and all behaviour is inherited
 * from BulkTaskActionsWS.
 */
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Network.Rest;
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms
{
    public class DirectApprovalRequest
    {
        [DataMember(Name = "resumeIds")]
        public string ResumeIds { get; set; }
        
        [DataMember(Name = "action")]
        public string Action { get; set; }
    }

    /// <summary>
    /// Implements the "direct approval" action performed against the FORMS server.
    /// </summary>
    [BaseWebService.RelativePath("webapi/v1/task/DirectApproval")]
    public class DirectApprovalWS : BulkTaskActionsWS<DirectApprovalRequest>
    {
    }
}
