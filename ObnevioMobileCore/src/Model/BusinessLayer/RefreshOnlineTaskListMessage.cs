using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Asks the online task listing to refresh.
    /// </summary>
    public class RefreshOnlineTaskListMessage : MvxMessage
    {
        public RefreshOnlineTaskListMessage(object sender)
            : base(sender)
        {
        }
    }
}
