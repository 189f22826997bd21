using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Asks the offline file listings to load their files again.
    /// </summary>
    public class RefreshOfflineFileListingMessage : MvxMessage
    {
        public RefreshOfflineFileListingMessage(object sender)
            : base(sender)
        {
        }
    }
}
