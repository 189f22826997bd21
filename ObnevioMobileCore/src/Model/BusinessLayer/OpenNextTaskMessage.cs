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
            ResumeIds = new List<string> { resumeId };
        }

        /// <summary>
        /// The tasks just finished; the next task is the one after the last of them.
        /// </summary>
        public List<string> ResumeIds { get; set; }

        public string ViewModelId { get; set; }

        public bool ShouldOpenNextTask { get; set; }

        public bool RemovePrevious { get; set; }
    }
}
