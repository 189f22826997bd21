using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Published when tasks were acted on (claimed, released, reassigned, completed …); ResumeIds
    /// names the tasks and Type the action.
    /// </summary>
    public class TaskNotificationMessage : MvxMessage
    {
        public TaskNotificationMessage(object sender)
            : base(sender)
        {
        }

        public TaskNotiicationActionType Type { get; set; }

        public List<string> ResumeIds { get; set; }
    }
}
