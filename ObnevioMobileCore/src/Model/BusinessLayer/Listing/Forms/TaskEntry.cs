/*
 * Wraps one of four task sources (a submission, a worker resume, a draft or a task view) as a
 * single list item that can raise change notifications. Each constructor sets exactly one source,
 * and the properties pick their data by testing the sources in a fixed order for the first one
 * that is non-null. Apart from the submission constructor, each constructor also resolves a
 * matching cached online form through the MvvmCross IoC container. The draft methods change
 * DraftId on the underlying source and then raise Title and ShowDraft changes on the main thread,
 * so bound views pick up the new draft suffix and rights.
 */
using System;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Resources;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms
{
	public class TaskEntry : UpdatableObject
	{
		private bool _shouldHighlight;

		public SubmissionDC Submission { get; }

		public WorkerResumeDC WorkerResume { get; }

		public Draft Draft { get; }

		public TaskView PATask { get; }

		private bool IsFromDraftTab { get; }

		public CachedOnlineFormEntity CachedOnlineForm { get; set; }

		/// <summary>
		/// No cached online form is looked up for submissions, so HasCachedForm stays false unless
		/// CachedOnlineForm is assigned from outside. RefreshCachedOnlineForm skips submissions
		/// too.
		/// </summary>
		public TaskEntry(SubmissionDC submission)
		{
			Submission = submission;
		}

		public TaskEntry(WorkerResumeDC workerResume)
		{
			WorkerResume = workerResume;
			// Rights on the resume are calculated once here, and the right properties below read
			// them afterwards.
			WorkerResume.CalculateRights();
			CachedOnlineForm = MvvmCross.Mvx.IoCProvider.Resolve<IOnlineCachedFormManager>().GetMatchedForm(workerResume);
		}

		public TaskEntry(Draft draft)
		{
			Draft = draft;
			// IsFromDraftTab is read only in the PATask branch of Title, so setting it here has no
			// visible effect for Draft entries.
			IsFromDraftTab = true;
			CachedOnlineForm = MvvmCross.Mvx.IoCProvider.Resolve<IOnlineCachedFormManager>().GetMatchedForm(draft);
		}

		public TaskEntry(TaskView paTask, bool isFromDraftTab)
		{
			PATask = paTask;
			IsFromDraftTab = isFromDraftTab;
			CachedOnlineForm = MvvmCross.Mvx.IoCProvider.Resolve<IOnlineCachedFormManager>().GetMatchedForm(paTask);
		}

		public void RefreshCachedOnlineForm()
		{
			if(WorkerResume != null)
			{
				CachedOnlineForm = MvvmCross.Mvx.IoCProvider.Resolve<IOnlineCachedFormManager>().GetMatchedForm(WorkerResume);
			}
			else if(Draft != null)
			{
				CachedOnlineForm = MvvmCross.Mvx.IoCProvider.Resolve<IOnlineCachedFormManager>().GetMatchedForm(Draft);
			}
			else if(PATask != null)
			{
				CachedOnlineForm = MvvmCross.Mvx.IoCProvider.Resolve<IOnlineCachedFormManager>().GetMatchedForm(PATask);
			}

			// The HasCachedForm notification is raised even when no source was re-matched, for
			// example on a submission entry.
			OnPropertyChanged("HasCachedForm", true);
		}

		public string HeaderText { get; set; }

		public string BucketName { get; set; }

		public int PageIndex { get; set; }

		public string Title
		{
			get
			{
				if(WorkerResume != null)
				{
					// The draft suffix appears only when ShowDraft holds, meaning a positive
					// DraftId plus either ownership or team availability.
					return WorkerResume.StepName + (!ShowDraft ? "" : " - " + Strings.UI_DRAFT);
				}

				if(Submission != null)
				{
					// The archived step name is preferred when one exists, and the current
					// Step.Name is used otherwise.
					if(Submission.WorkerResumeArchive != null && Submission.WorkerResumeArchive.StepName != null)
					{
						return Submission.WorkerResumeArchive.StepName;
					}

					return Submission.Step.Name;
				}

				if(Draft != null)
				{
					return Draft.Title;
				}

				if(PATask != null)
				{
					// The draft suffix is added for task views opened outside the draft tab when
					// they carry any DraftId and their status is not "Completed" (compared
					// case-insensitively). SetDraft() sets Guid.Empty, which passes this null
					// check.
					return PATask.StepName + (!IsFromDraftTab && PATask.DraftId != null && !PATask.Status.Equals("Completed", StringComparison.OrdinalIgnoreCase) ? " - " + Strings.UI_DRAFT : "");
				}

				return "";
			}
		}

		public string DetailText
		{
			get
			{
				if(WorkerResume != null)
				{
					return WorkerResume.Instance.Title;
				}

				if(Submission != null)
				{
					return Submission.MainInstance.Title;
				}

				if(Draft != null)
				{
					return Draft.DetailText;
				}

				if(PATask != null)
				{
					return PATask.DetailText;
				}

				return "";
			}
		}

		public int Priority
		{
			get
			{
				if(WorkerResume != null)
				{
					// An explicit priority on the resume wins over the instance's current
					// priority.
					return WorkerResume.Priority != null ? (int)WorkerResume.Priority : WorkerResume.WorkerInstance.CurrentPriority;
				}

				if(Submission != null)
				{
					return Submission.Priority ?? 0;
				}

				if(PATask != null)
				{
					// The task view's priority string is mapped onto the numeric scale used by the
					// other sources. Example: "High" gives 2. Any unlisted string falls through to
					// 0.
					switch(PATask.Priority)
					{
						case "Empty":
							return 0;
						case "Medium":
							return 1;
						case "High":
							return 2;
						case "Urgent":
							return 3;
					}
				}

				return 0;
			}
		}

		public string AVSubmissionUrl
		{
			get
			{
				if(WorkerResume != null)
				{
					// When the instance ID is null, 0 is written into the query string instead.
					return string.Format("{0}form/avsubmission?instanceId={1}&routingResumeId={2}&RemoveHead=true", BaseWebService.FormsServerUri, WorkerResume.Instance.ID ?? 0, WorkerResume.ResumeId);
				}

				if(Submission != null)
				{
					return string.Format("{0}form/avsubmission?instanceId={1}&submissionId={2}&RemoveHead=true", BaseWebService.FormsServerUri, Submission.MainInstance.ID ?? 0, Submission.Id);
				}

				if(Draft != null)
				{
					// A draft without a resume ID opens the form-resume page keyed by form and
					// instance. A draft with one uses the same routed view as worker resumes.
					if(string.IsNullOrWhiteSpace(Draft.ResumeId))
					{
						return string.Format("{0}form/resume/{1}/{2}?hideHeader=true", BaseWebService.FormsServerUri, Draft.Entity.FormId, Draft.InstanceId);
					}

					return string.Format("{0}form/avsubmission?instanceId={1}&routingResumeId={2}&RemoveHead=true", BaseWebService.FormsServerUri, Draft.InstanceId, Draft.ResumeId);
				}

				if(PATask != null)
				{
					return PATask.Url;
				}

				return "";
			}
		}

		public bool ShouldHighlight
		{
			get => _shouldHighlight;
			set
			{
				_shouldHighlight = value;
				OnPropertyChanged("ShouldHighlight", false);
			}
		}

		/// <summary>
		/// Two entries match only when both wrap the same kind of source with equal IDs. A Draft
		/// entry and a WorkerResume entry that point at the same draft never match.
		/// </summary>
		public bool IsSameAs(TaskEntry another)
		{
			if(another == null)
			{
				return false;
			}

			if(WorkerResume != null && another.WorkerResume != null && WorkerResume.ResumeId == another.WorkerResume.ResumeId)
			{
				return true;
			}

			if(Submission != null && another.Submission != null && Submission.Id == another.Submission.Id)
			{
				return true;
			}

			if(Draft != null && another.Draft != null && Draft.Entity.Id == another.Draft.Entity.Id)
			{
				return true;
			}

			if(PATask != null && another.PATask != null && PATask.Id == another.PATask.Id)
			{
				return true;
			}

			return false;
		}

		public int? DraftId
		{
			get
			{
				// The resume's own DraftId takes precedence. Draft entries report their entity ID,
				// and submissions and task views give null.
				if(WorkerResume != null && WorkerResume.DraftId != null)
				{
					return WorkerResume.DraftId;
				}

				if(Draft != null)
				{
					return Draft.Entity.Id;
				}

				return null;
			}
		}

		public void RemoveDraft()
		{
			if(WorkerResume != null)
			{
				// The notifications are queued to the main thread because bindings must update
				// there. Draft rights are then recalculated from the cleared ID.
				WorkerResume.DraftId = null;
				MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadDispatcher>().RequestMainThreadAction(() =>
				{
					OnPropertyChanged("Title", true);
					OnPropertyChanged("ShowDraft", true);
				}, true);

				WorkerResume.CalculateDraftRights();
			}

			if(PATask != null)
			{
				PATask.DraftId = null;
				MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadDispatcher>().RequestMainThreadAction(() =>
				{
					OnPropertyChanged("Title", true);
					OnPropertyChanged("ShowDraft", true);
				}, true);
			}
		}

		public void SetDraft(int draftId)
		{
			if(WorkerResume != null)
			{
				WorkerResume.DraftId = draftId;
				MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadDispatcher>().RequestMainThreadAction(() =>
				{
					OnPropertyChanged("Title", true);
					OnPropertyChanged("ShowDraft", true);
				}, true);

				WorkerResume.CalculateDraftRights();
			}
		}

		public void SetDraft()
		{
			if(PATask != null)
			{
				// Task views have no numeric draft ID, so a non-null Guid.Empty serves only to
				// mark the task as having a draft.
				PATask.DraftId = Guid.Empty;
				MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadDispatcher>().RequestMainThreadAction(() =>
				{
					OnPropertyChanged("Title", true);
					OnPropertyChanged("ShowDraft", true);
				}, true);
			}
		}

		public bool IsOwner => WorkerResume?.Owner?.Sid == MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings?.Sid;

		public bool IsTeamAvailable => WorkerResume?.Team != null && WorkerResume?.Owner == null;

		/// <summary>
		/// The lifted comparison is false when DraftId is null. Example: DraftId 12 with IsOwner
		/// true gives true, and a null DraftId gives false.
		/// </summary>
		public bool ShowDraft => DraftId > 0 && (IsOwner || IsTeamAvailable);

		public bool TaskCountRight => (WorkerResume?.TaskCountRight ?? false) || (Draft?.Entity.WorkerResume?.TaskCountRight ?? false);

		/// <summary>
		/// For task views only PATask's own right counts. Otherwise either the resume or the
		/// draft's embedded resume can grant it.
		/// </summary>
		public bool ReassignRight => PATask != null ? PATask.ReassignRight : (WorkerResume?.ReassignRight ?? false) || (Draft?.Entity.WorkerResume?.ReassignRight ?? false);

		public bool TeamOnlyReassignRight => (PATask?.TeamOnlyReassignRight ?? false) || (WorkerResume?.TeamOnlyReassignRight ?? false) || (Draft?.Entity.WorkerResume?.TeamOnlyReassignRight ?? false);

		public bool UnclaimRight => (PATask?.UnclaimRight ?? false) || (WorkerResume?.UnclaimRight ?? false) || (Draft?.Entity.WorkerResume?.UnclaimRight ?? false);

		public bool ClaimRight => (PATask?.ClaimRight ?? false) || (WorkerResume?.ClaimRight ?? false) || (Draft?.Entity.WorkerResume?.ClaimRight ?? false);

		public bool SaveDraftRight => PATask != null ? PATask.userTaskStepProps.AllowSaveDraftBtnForTaskReview : (WorkerResume?.SaveDraftRight ?? false) || Draft?.Entity.WorkerResume?.SaveDraftRight == true;

		/// <summary>
		/// Every Draft entry may be discarded, whatever its resume's rights.
		/// </summary>
		public bool DiscardDraftRight => (PATask?.DiscardDraftRight ?? false) || (WorkerResume?.DiscardDraftRight ?? false) || Draft != null;

		public bool EditDueDateRight => (PATask?.EditDueDateRight ?? false) || (WorkerResume?.EditDueDateRight ?? false) || (Draft?.Entity.WorkerResume?.EditDueDateRight ?? false);

		/// <summary>
		/// This is recomputed on each read and queries the offline form manager every time,
		/// HasEntryActions included.
		/// </summary>
		public bool SyncDraftRight => calculateSyncDraftsRight();

		public bool HasEntryActions => ReassignRight || UnclaimRight || ClaimRight || EditDueDateRight || DiscardDraftRight || SyncDraftRight;

		private bool calculateSyncDraftsRight()
		{
			var resumeId = WorkerResume?.ResumeId ?? Draft?.Entity.WorkerResume?.ResumeId;
			var draftId = WorkerResume?.DraftId ?? Draft?.Entity.Id;
			// A draft ID takes priority. Example: with DraftId 5, syncing is allowed only if the
			// offline instance for draft 5 exists and is not expired. Without a draft ID, the
			// offline task for the resume is found on the first form server, and syncing is
			// allowed only when its instance is in draft status.
			if(draftId != null)
			{
				return MvvmCross.Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineFormInstanceFromDraftId(draftId.Value)?.IsExpired == false;
			}
			else if(resumeId != null)
			{
				var entity = MvvmCross.Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineTask(resumeId, MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.ServerUrl, true);
				if(entity != null)
				{
					return MvvmCross.Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineFormInstanceFromEntity(entity)?.IsDraftStatus == true;
				}
			}

			return false;
		}

		public string ApproveText
		{
			get
			{
				if(WorkerResume != null)
				{
					// Action button texts come from the resume's step or the task view's step
					// properties. Drafts and submissions get an empty string.
					return WorkerResume.WorkerInstance.Step.ApprovalString;
				}

				if(PATask != null)
				{
					return PATask.userTaskStepProps.ApproveText;
				}

				return "";
			}
		}

		public string RejectText
		{
			get
			{
				if(WorkerResume != null)
				{
					return WorkerResume.WorkerInstance.Step.RejectString;
				}

				if(PATask != null)
				{
					return PATask.userTaskStepProps.RejectText;
				}

				return "";
			}
		}

		public string SubmitText
		{
			get
			{
				if(WorkerResume != null)
				{
					return WorkerResume.WorkerInstance.Step.SubmitString;
				}

				if(PATask != null)
				{
					return PATask.userTaskStepProps.SubmitText;
				}

				return "";
			}
		}

		/// <summary>
		/// This becomes true only after a constructor or RefreshCachedOnlineForm finds a match, or
		/// after CachedOnlineForm is set directly.
		/// </summary>
		public bool HasCachedForm => CachedOnlineForm != null;
	}
}
