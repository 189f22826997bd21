using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Asks the views showing the given entries to close.
    /// </summary>
    public class CloseEntryMessage : MvxMessage
    {
        public CloseEntryMessage(object sender)
            : base(sender)
        {
        }

        public List<Entry> EntriesToClose { get; set; }
    }
}
