/*
 * Wraps a DraftDC and derives the display text, identifiers, web form URL and action rights for
 * it. A draft with a WorkerResume is handled differently from one without. Its title falls back to
 * the step name, its detail shows the instance title, and its URL opens the submission view keyed
 * by the resume id. Every right is read from the WorkerResume and is false when there is no entity
 * or no resume. When Entity is null, the text properties return "" and InstanceId returns 0.
 */
using System;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using MvvmCross;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
	public class Draft : UpdatableObject
	{
		private bool _shouldHighlight;

		public DraftDC Entity { get; set; }

		public DownloadStatus Status { get; set; }

		public string ResumeId
		{
			get { return Entity?.WorkerResume?.ResumeId; }
		}

		public bool HasWorkerResume
		{
			get { return Entity?.WorkerResume != null; }
		}

		public string KeyId
		{
			// Prefers the resume id. Without one it uses the entity id as a string, and it is null
			// when Entity is null.
			get { return ResumeId ?? Entity?.Id.ToString(); }
		}

		public int InstanceId
		{
			get 
			{
				return Entity == null ? 0 : Entity.Id;
			}
		}

		public string Title
        {
			get
			{
				if (Entity == null)
				{
					return "";
				}
				// Fallback order: the draft name unless it is blank, then the step name, then the
				// business process name.
				if (!string.IsNullOrWhiteSpace(Entity.DraftName))
                {
					return Entity.DraftName;
				}
				if (Entity.WorkerResume != null)
				{
					return Entity.WorkerResume.StepName;
				}
				return Entity.BusinessProcessName;
			}
        }

		public string DetailText
        {
			get
			{
				if (Entity == null)
				{
					return "";
				}
				if (Entity.WorkerResume != null)
				{
					return Entity.WorkerResume.Instance.Title;
				}
				// Entity.DateCreated must have a value here, because .Value is read directly. The
				// date is formatted through the IDateTimeUtil resolved from the IoC container.
				return string.Format(Strings.UI_DRAFT_CELL_DETAIL_TEXT_FORMATTER, Mvx.IoCProvider.Resolve<IDateTimeUtil>().FormatDateTime(Entity.DateCreated.Value));
			}
        }

		public bool ShouldHighlight {
			get { return _shouldHighlight; }
			set { _shouldHighlight = value;
				OnPropertyChanged("ShouldHighlight", true);
			}
		}

		public string Url
        {
			get
            {
				if (Entity == null)
				{
					return "";
				}
				// With no resume id, the form is reopened by FormId and InstanceId. For example,
				// FormId 12 and Id 34 give "{server}form/resume/12/34?hideHeader=true". Otherwise
				// the submission view is opened with both the instance id and the routing resume
				// id.
				if (string.IsNullOrWhiteSpace(ResumeId))
				{
                    return String.Format("{0}form/resume/{1}/{2}?hideHeader=true", BaseWebService.FormsServerUri, Entity.FormId, InstanceId);

                }
                return String.Format("{0}form/avsubmission?instanceId={1}&routingResumeId={2}&RemoveHead=true", BaseWebService.FormsServerUri, InstanceId, ResumeId);
            }
        }

		public bool TaskCountRight
        {
			get
            {
				return Entity?.WorkerResume?.TaskCountRight ?? false;
            }
        }

		public bool ReassignRight
        {
			get
			{
				return Entity?.WorkerResume?.ReassignRight ?? false;
			}
		}

		
		public bool TeamOnlyReassignRight
        {
			get
            {
				return Entity?.WorkerResume?.TeamOnlyReassignRight ?? false;
			}
		}

		public bool UnclaimRight
        {
			get
            {
				return Entity?.WorkerResume?.UnclaimRight ?? false;
			}
		}

		public bool ClaimRight
        {
			get
            {
				return Entity?.WorkerResume?.ClaimRight ?? false;
			}
		}

		public bool SaveDraftRight
        {
			get
            {
				return Entity?.WorkerResume?.SaveDraftRight ?? false;
			}
		}

		public bool DiscardDraftRight
        {
			get
			{
				return Entity?.WorkerResume?.DiscardDraftRight ?? false;
			}
		}

		public bool EditDueDateRight
        {
			get
			{
				return Entity?.WorkerResume?.EditDueDateRight ?? false;
			}
		}

		public bool HasEntryActions
        {
			get
            {
				// Only these five rights count. TaskCountRight, TeamOnlyReassignRight and
				// SaveDraftRight do not make an entry show actions.
				return ReassignRight || UnclaimRight || ClaimRight || EditDueDateRight || DiscardDraftRight;
            }
        }
	}
}
