using System;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Asks the signing views of the given entries to refresh.
    /// </summary>
    public class RefreshSignMessage : MvxMessage
    {
        public RefreshSignMessage(object sender)
            : base(sender)
        {
        }

        public int[] EntryIds { get; set; }
    }
}
