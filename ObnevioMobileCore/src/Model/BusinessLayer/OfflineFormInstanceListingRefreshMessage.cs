using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Asks the offline form instance listing of an offline form to refresh.
    /// </summary>
    public class OfflineFormInstanceListingRefreshMessage : MvxMessage
    {
        public OfflineFormInstanceListingRefreshMessage(object sender)
            : base(sender)
        {
        }

        public int OfflineFormEntityId { get; set; }
    }
}
