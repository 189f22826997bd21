/*
 * Data contract for a saved form draft exchanged with the server, serialized under the element
 * name "draft" with an empty namespace. It also presents the draft as an IOfflineEntity: the three
 * display names come from the draft name, the business process name and the id, and the entry and
 * folder flags are fixed to false.
 */
using System;
using System.Runtime.Serialization;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    [DataContract(Name = "draft", Namespace = "")]
    public class DraftDC : IOfflineEntity
    {
        #region Standardized mobile properties

        [DataMember(Name = "id")]
        public int Id { get; set; }

        /// <summary>
        /// ProcessId and FormId are nullable, so absent values stay null, while BusinessProcessId
        /// stays 0.
        /// </summary>
        [DataMember(Name = "processId")]
        public int? ProcessId { get; set; }

        [DataMember(Name = "businessProcessId")]
        public int BusinessProcessId { get; set; }

        [DataMember(Name = "businessProcessName")]
        public string BusinessProcessName { get; set; }

        [DataMember(Name = "formId")]
        public int? FormId { get; set; }

        [DataMember(Name = "dateCreated")]
        public DateTime? DateCreated { get; set; }

        [DataMember(Name = "createdBy")]
        public UserDC CreatedBy { get; set; }

        [DataMember(Name = "status")]
        public SubmissionStatus Status { get; set; }

        [DataMember(Name = "draftName")]
        public string DraftName { get; set; }

        [DataMember(Name = "draftEmail")]
        public string DraftEmail { get; set; }

        [DataMember(Name = "ipAddress")]
        public string IpAddress { get; set; }

        [DataMember(Name = "workerResume")]
        public WorkerResumeDC WorkerResume { get; set; }

        #endregion

        #region IOfflineEntity members
        /// <summary>
        /// Read-only projections without DataMember, so they are not part of the serialized draft.
        /// </summary>
        public string FirstName { get { return this.DraftName; } }

        public string SecondName { get { return this.BusinessProcessName; } }

        /// <summary>
        /// The draft id rendered as text.
        /// </summary>
        public string ThirdName { get { return this.Id.ToString() ?? ""; } }

        /// <summary>
        /// Offline Drafts doesn't use this.
        /// </summary>
        public bool IsEntry { get { return false; } }

        /// <summary>
        /// Offline Drafts doesn't use this.
        /// </summary>
        public bool IsFolder { get { return false; } }
        #endregion
    }
}
