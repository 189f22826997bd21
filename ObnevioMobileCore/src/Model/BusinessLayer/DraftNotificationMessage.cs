using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Published when drafts were saved, discarded or synced, or a task was reassigned.
    /// </summary>
    public class DraftNotificationMessage : MvxMessage
    {
        public DraftNotificationMessage(object sender)
            : base(sender)
        {
        }

        public int[] DraftIds { get; set; }

        public List<Guid> PATaskIds { get; set; }

        public string ResumeId { get; set; }

        public bool DraftsSaved { get; set; }

        public bool DraftsDiscarded { get; set; }

        public bool DraftsSynced { get; set; }

        public bool TaskReassigned { get; set; }
    }
}
