/*
 * Releases several tasks in one bulk task call, identified by a resume ID string.
 */
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms
{
    [DataContract]
    public class BulkReleaseTasksRequest
    {
        /// <summary>
        /// The DataMember names give the camelCase keys written to JSON for these PascalCase
        /// properties.
        /// </summary>
        [DataMember(Name = "resumeIds")]
        public string ResumeIds { get; set; }

        [DataMember(Name = "keepDraft")]
        public bool KeepDraft { get; set; }
    }

    [RelativePath("webapi/v1/task/ReleaseTasks")]
    public class BulkReleaseTasksWS : BulkTaskActionsWS<BulkReleaseTasksRequest>
    {
    }
}
