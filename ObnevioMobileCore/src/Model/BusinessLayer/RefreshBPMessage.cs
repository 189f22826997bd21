using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Asks the business-process views of the given entries to refresh.
    /// </summary>
    public class RefreshBPMessage : MvxMessage
    {
        public RefreshBPMessage(object sender)
            : base(sender)
        {
        }

        public List<int> EntryIds { get; set; }
    }
}
