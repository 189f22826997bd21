using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Published when the business-process start view closes.
    /// </summary>
    public class BPStartCloseMessage : MvxMessage
    {
        public BPStartCloseMessage(object sender)
            : base(sender)
        {
        }

        public List<int> EntryIds { get; set; }
    }
}
