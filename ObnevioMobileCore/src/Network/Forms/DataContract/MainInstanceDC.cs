/*
 * Describes a process instance: ids, initiator, dates, a numeric status, suspended task ids,
 * tasks, worker instances and milestone history. Three members marked Obsolete are still mapped
 * but are left out of the output while null. The grouped-history lists and HistoryFormatted have
 * no DataMember, so data-contract serialization neither fills nor writes them, and they exist only
 * on the in-memory object. StatusString turns the numeric Status into text from the Strings
 * resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Obnevio.Mobile.Core.Resources;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// A complicated, but complete object that has details about
    /// an instance's life cycle.
    /// </summary>
    [DataContract(Namespace = "", Name = "instance")]
    public class MainInstanceDC
    {
        #region Shared Properties
        [DataMember(Name = "id")]
        public int? ID { get; set; }

        [DataMember(Name = "refId")]
        public int? RefId { get; set; }

        [DataMember(Name = "processId")]
        public int? ProcessId { get; set; }

        [DataMember(Name = "initiator")]
        public UserDC Initiator { get; set; }

        [DataMember(Name = "startDate")]
        public DateTime? StartDate { get; set; }

        [DataMember(Name = "endDate")]
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// A non-nullable double, so a missing cycleTime reads as 0 rather than null.
        /// </summary>
        [DataMember(Name = "cycleTime")]
        public double CycleTime { get; set; }

        [DataMember(Name = "latestStepStartDate")]
        public DateTime? LatestStepStartDate { get; set; }

        /// <summary>
        /// The instance status, could also check StatusString for
        /// the string value.
        /// </summary>
        [DataMember(Name = "status")]
        public int? Status { get; set; }

        /// <summary>
        /// These arrays stay null when their key is absent, so callers can tell a missing key from
        /// an empty array.
        /// </summary>
        [DataMember(Name = "suspendedUserTaskInstanceIds")]
        public int[] SuspendedUserTaskInstanceIds { get; set; }

        [DataMember(Name = "suspendedServiceTaskInstanceIds")]
        public int[] SuspendedServiceTaskInstanceIds { get; set; }

        [DataMember(Name = "suspendedSignalEventInstanceIds")]
        public int[] SuspendedSignalEventInstanceIds { get; set; }

        [DataMember(Name = "title")]
        public string Title { get; set; }

        /// <summary>
        /// Obsolete makes every use a compiler warning, and EmitDefaultValue false keeps the key
        /// out of the output while the value is null. The key uses a lowercase "by", unlike the
        /// property name.
        /// </summary>
        [Obsolete("Removed in Forms 10.1")]
        [DataMember(Name = "timeAgobyLastUpdate", EmitDefaultValue = false)]
        public string TimeAgoByLastUpdate { get; set; }

        [Obsolete("Removed in Forms 10.1")]
        [DataMember(Name = "timeAgobyLastUpdateDetail", EmitDefaultValue = false)]
        public string TimeAgoByLastUpdateDetail { get; set; }

        [DataMember(Name = "lastUpdateTime")]
        public DateTime? LastUpdateTime { get; set; }

        [DataMember(Name = "tasks")]
        public List<TaskDC> Tasks { get; set; }

        [DataMember(Name = "bpId")]
        public int? BPID { get; set; }

        /// <summary>
        /// The last worker to work on the instance. Other
        /// users will be automatically checked out of the
        /// instance, and the UI will prevent them from
        /// submitting the instance.
        /// </summary>
        [DataMember(Name = "workerInstances")]
        public List<WorkerInstanceDC> WorkerInstances { get; set; }

        [DataMember(Name = "currentStepsCount")]
        public int CurrentStepsCount { get; set; }

        [DataMember(Name = "bpName")]
        public string BPName { get; set; }

        [Obsolete("Removed in Forms 10.1")]
        [DataMember(Name = "myLastActionTime", EmitDefaultValue = false)]
        public DateTime? MyLastActionTime { get; set; }

        [DataMember(Name = "dataAdminRights")]
        public bool? DataAdminRights { get; set; }

        /// <summary>
        /// The key is spelled "milestoneHistorys", and this member binds only to that exact
        /// spelling.
        /// </summary>
        [DataMember(Name = "milestoneHistorys")]
        public List<InstanceMilestoneDC> MilestoneHistorys { get; set; }

        [DataMember(Name = "initiatorIP")]
        public string InitiatorIP { get; set; }

        [DataMember(Name = "isPublished")]
        public bool? IsPublished { get; set; }

        /// <summary>
        /// Can be "contribute" or "manage". Now that this instance is a step instance,
        /// they'll have the option to manage the whole instance.
        /// </summary>
        [DataMember(Name = "accessType")]
        public string AccessType { get; set; }

        [DataMember(Name = "hasError")]
        public bool HasError { get; set; }
        #endregion

        /// <summary>
        /// Not marked DataMember, so data-contract serialization skips both lists, and they stay
        /// null until code assigns them.
        /// </summary>
        public List<WorkerInstanceHistoryDC> GroupedHistory { get; set; }
        public List<WorkerInstanceHistoryDC> GroupedHistoryStartSorted { get; set; }

        /// <summary>
        /// Also outside the contract, and false on a new object.
        /// </summary>
        public bool HistoryFormatted { get; set; } = false;

        public string StatusString
        {
            get
            {
                // A null Status gives an empty string, the same result as any unknown code in the
                // default branch.
                if (Status == null) return "";

                switch (Status)
                {
                    case 1:
                        return Strings.UI_IN_PROGRESS;
                    // Codes 2 and 5 both map to the completed text, so StatusString alone cannot
                    // tell them apart: Status 5 shows exactly what Status 2 shows.
                    case 2:
                        return Strings.UI_PROCESS_STATUS_COMPLETED;
                    case 3:
                        return Strings.UI_CANCELED;
                    case 4:
                        return Strings.UI_PROCESS_FAILED;
                    case 5:
                        return Strings.UI_PROCESS_STATUS_COMPLETED;
                    default:
                        return "";
                }
            }
        }
    }
}
