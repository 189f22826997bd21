using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Asks the draft listing to refresh.
    /// </summary>
    public class RefreshDraftMessage : MvxMessage
    {
        public RefreshDraftMessage(object sender)
            : base(sender)
        {
        }
    }
}
