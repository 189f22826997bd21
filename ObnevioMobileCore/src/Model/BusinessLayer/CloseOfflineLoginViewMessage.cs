using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Asks the offline sign-in view to close.
    /// </summary>
    public class CloseOfflineLoginViewMessage : MvxMessage
    {
        public CloseOfflineLoginViewMessage(object sender)
            : base(sender)
        {
        }
    }
}
