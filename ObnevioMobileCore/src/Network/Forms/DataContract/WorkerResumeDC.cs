using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using MvvmCross;
using Newtonsoft.Json.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// A worker resume (task) of the forms server: the step of a worker instance that a user
    /// resumes, with its owner or approvers, team, due date, draft and instance. The *Right
    /// flags say what the current user may do with it; they are set by CalculateRights.
    /// </summary>
    [DataContract(Namespace = "", Name = "workerResume")]
    public class WorkerResumeDC : IOfflineEntity
    {
        #region Server properties

        [DataMember(Name = "resumeId")]
        public string ResumeId { get; set; }

        [DataMember(Name = "workerInstanceId")]
        public int? WorkerInstanceId { get; set; }

        [DataMember(Name = "stepId")]
        public int? StepId { get; set; }

        [DataMember(Name = "stepName")]
        public string StepName { get; set; }

        [DataMember(Name = "formId")]
        public int? FormId { get; set; }

        [DataMember(Name = "draftId")]
        public int? DraftId { get; set; }

        /// <summary>
        /// 1 and 5 are the states in which the approvers may still act on the task.
        /// </summary>
        [DataMember(Name = "status")]
        public int Status { get; set; }

        /// <summary>
        /// Null when the task takes the priority of its worker instance.
        /// </summary>
        [DataMember(Name = "priority")]
        public int? Priority { get; set; }

        [DataMember(Name = "dueDate")]
        public DateTime? DueDate { get; set; }

        [DataMember(Name = "teamId")]
        public int? TeamId { get; set; }

        [DataMember(Name = "team")]
        public TeamDC Team { get; set; }

        /// <summary>
        /// The user who claimed the task; null while it waits for one of the approvers.
        /// </summary>
        [DataMember(Name = "owner")]
        public UserDC Owner { get; set; }

        /// <summary>
        /// The approvers as the server sends them: users (with a sid) and teams.
        /// </summary>
        [DataMember(Name = "approvers")]
        public List<JObject> ApproverList { get; set; }

        [DataMember(Name = "workerInstance")]
        public WorkerInstanceDC WorkerInstance { get; set; }

        [DataMember(Name = "instance")]
        public MainInstanceDC Instance { get; set; }

        #endregion Server properties

        #region Approvers

        /// <summary>
        /// The approvers, each a UserDC or a Team.
        /// </summary>
        [IgnoreDataMember]
        public List<object> Approvers
        {
            get
            {
                var approvers = new List<object>();
                if (ApproverList == null)
                    return approvers;
                foreach (var approver in ApproverList)
                {
                    if (approver == null)
                        continue;
                    if (approver.GetValue("sid", StringComparison.OrdinalIgnoreCase) != null)
                        approvers.Add(approver.ToObject<UserDC>());
                    else
                        approvers.Add(new Team { FormTeamDC = approver.ToObject<TeamDC>() });
                }
                return approvers;
            }
        }

        #endregion Approvers

        #region Rights

        [IgnoreDataMember]
        public bool ClaimRight { get; private set; }

        [IgnoreDataMember]
        public bool UnclaimRight { get; private set; }

        [IgnoreDataMember]
        public bool ReassignRight { get; private set; }

        [IgnoreDataMember]
        public bool TeamOnlyReassignRight { get; private set; }

        [IgnoreDataMember]
        public bool EditDueDateRight { get; private set; }

        [IgnoreDataMember]
        public bool TaskCountRight { get; private set; }

        [IgnoreDataMember]
        public bool SaveDraftRight { get; private set; }

        [IgnoreDataMember]
        public bool DiscardDraftRight { get; private set; }

        static string CurrentUserSid
        {
            get
            {
                return Mvx.IoCProvider.CanResolve<IUserSettingsManager>()
                    ? Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings?.Sid
                    : null;
            }
        }

        bool IsOwner(string sid)
        {
            return Owner != null && sid != null && Owner.Sid == sid;
        }

        bool IsApprover(string sid)
        {
            return sid != null && Approvers.Any(approver =>
                approver is UserDC && ((UserDC)approver).Sid == sid ||
                approver is Team && ((Team)approver).FormTeamDC != null && ((Team)approver).FormTeamDC.HasMember(sid));
        }

        /// <summary>
        /// Sets the rights of the current user from the owner, the approvers and the user's rights
        /// in the task's team, then the draft rights.
        /// </summary>
        public void CalculateRights()
        {
            var sid = CurrentUserSid;
            bool owner = IsOwner(sid);
            bool approver = IsApprover(sid);
            bool reassignEnabled = WorkerInstance?.Step?.IsReassignEnabled ?? true;
            bool teamReassign = Team != null && Team.HaveAdminRights(TeamAdminRights.ReassignTasks);

            // An unclaimed task can be claimed by its approvers, or by a team member who may claim.
            ClaimRight = Owner == null && (approver || (Team != null && Team.HaveMemberRights(TeamMemberRights.ClaimTasks)));
            // A claimed task goes back to its team or to its other approvers.
            UnclaimRight = owner && (Team != null || Approvers.Count > 1);
            ReassignRight = reassignEnabled && (owner || teamReassign);
            // An owner who is not a team admin may pass the task only to other team members.
            TeamOnlyReassignRight = reassignEnabled && owner && Team != null && !teamReassign &&
                Team.HaveMemberRights(TeamMemberRights.ReassignTasks);
            EditDueDateRight = Team != null && Team.HaveAdminRights(TeamAdminRights.EditDueDate);
            TaskCountRight = Team != null && Team.HaveAdminRights(TeamAdminRights.ViewTaskCount);

            CalculateDraftRights();
        }

        /// <summary>
        /// Sets the draft rights: whoever may work on the task may save a draft of it, and a saved
        /// draft may be discarded.
        /// </summary>
        public void CalculateDraftRights()
        {
            var sid = CurrentUserSid;
            SaveDraftRight = IsOwner(sid) || (Owner == null && IsApprover(sid));
            DiscardDraftRight = DraftId.HasValue && SaveDraftRight;
        }

        #endregion Rights

        #region IOfflineEntity members

        public string FirstName { get { return StepName; } }

        public string SecondName { get { return Instance?.Title ?? ""; } }

        public string ThirdName { get { return ResumeId ?? ""; } }

        public bool IsEntry { get { return false; } }

        public bool IsFolder { get { return false; } }

        #endregion
    }
}
