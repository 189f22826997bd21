using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Published when the offline forms were synced.
    /// </summary>
    public class OfflineFormSyncNotificationMessage : MvxMessage
    {
        public OfflineFormSyncNotificationMessage(object sender)
            : base(sender)
        {
        }
    }
}
