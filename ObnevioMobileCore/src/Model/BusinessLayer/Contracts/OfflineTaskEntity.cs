/*
 * Offline form record built from a WorkerResumeDC. The whole object is saved as JSON in
 * WorkerResumeData, while WorkerResume is not stored and must be assigned before DisplayName is
 * read.
 */
using System;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Newtonsoft.Json;
using SQLite;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    public class OfflineTaskEntity : OfflineFormEntity
    {
        public OfflineTaskEntity()
        {
        }

        public OfflineTaskEntity(string formsServerUrl, WorkerResumeDC dc)
        {
            FormsServerUrl = formsServerUrl;
            WorkerResumeId = dc.ResumeId;
            WorkerResumeData = JsonConvert.SerializeObject(dc);
            // A null BPID becomes 0, and a null dc.Instance throws NullReferenceException.
            BusinessProcessId = dc.Instance.BPID.GetValueOrDefault();
            Id = Guid.NewGuid().GetHashCode();
        }

        public string WorkerResumeData { get; set; }

        public string WorkerResumeId { get; set; }

        [Ignore]
        public WorkerResumeDC WorkerResume { get; set; }

        [Ignore]
        public TaskInstanceEntity TaskInstance
        {
            get
            {
                // Returns a value only for a single TaskInstanceEntity in Instances. An empty
                // list, several instances or another type give null.
                if (Instances.Count == 1 && Instances[0] is TaskInstanceEntity)
                {
                    return Instances[0] as TaskInstanceEntity;
                }
                return null;
            }
        }

        [Ignore]
        public override string DisplayName
        {
            get
            {
                // Adds the outdated suffix when Expired: StepName "Review" gives "Review" plus
                // UI_OFFLINE_TASK_OUTDATED.
                return WorkerResume.StepName + (Expired ? Resources.Strings.UI_OFFLINE_TASK_OUTDATED : "");
            }
        }
    }
}
