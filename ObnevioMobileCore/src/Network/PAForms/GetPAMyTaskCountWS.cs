/*
 * Fetches the current user's task counts as a TaskCountDC.
 */
namespace Obnevio.Mobile.Core.Network.PAForms
{
    using System.Runtime.Serialization;

    [RelativePath("api/task/getmytaskcount")]
    public class GetPAMyTaskCountWS : PABaseWebService<TaskCountDC>
    {
    }

    [DataContract]
    public class TaskCountDC
    {
        /// <summary>
        /// Both counts are nullable, so a missing count stays null rather than reading as zero.
        /// </summary>
        [DataMember(Name = "myTaskOwnedCount")]
        public int? MyTaskOwnedCount { get; set; }

        [DataMember(Name = "myTaskAvailableCount")]
        public int? MyTaskAvailableCount { get; set; }
    }
}
