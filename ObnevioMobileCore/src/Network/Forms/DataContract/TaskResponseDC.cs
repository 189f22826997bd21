using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    #region TaskResponse
    // For task actions like claim, release, reassign and delete a bunch of tasks,
    // If some of the actions succeed and the lest failed, the server will return
    // 200 OK and this structure.
    public class TaskResponseDC
    {
        /// <summary>
        /// The list of resumeId successfully modified.
        /// </summary>
        public List<string> Successes { get; set; }
        /// <summary>
        /// The list of failures, each contains the resumeId and the reason.
        /// </summary>
        public List<string[]> Failures { get; set; }
    }
    #endregion TaskResponse
}
