using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Asks the task listing to open the task after the given one.
    /// </summary>
    public class OpenNextTaskMessage : MvxMessage
    {
        public OpenNextTaskMessage(object sender)
            : base(sender)
        {
        }

        public OpenNextTaskMessage(object sender, string resumeId)
            : base(sender)
        {
            ResumeId = resumeId;
        }

        public string ResumeId { get; set; }

        public string ViewModelId { get; set; }

        public bool ShouldOpenNextTask { get; set; }

        public bool RemovePrevious { get; set; }
    }
}
