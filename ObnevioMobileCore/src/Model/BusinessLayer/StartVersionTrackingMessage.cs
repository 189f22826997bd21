using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Published when version tracking started for a document.
    /// </summary>
    public class StartVersionTrackingMessage : MvxMessage
    {
        public StartVersionTrackingMessage(object sender)
            : base(sender)
        {
        }

        public int DocumentId { get; set; }

        public List<int> EntryIds { get; set; }
    }
}
