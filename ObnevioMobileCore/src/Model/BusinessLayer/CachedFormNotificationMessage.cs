using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Published when the cached online forms changed.
    /// </summary>
    public class CachedFormNotificationMessage : MvxMessage
    {
        public CachedFormNotificationMessage(object sender)
            : base(sender)
        {
        }
    }
}
