using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Asks the version history of a document to refresh.
    /// </summary>
    public class RefreshVersionHistoryMessage : MvxMessage
    {
        public RefreshVersionHistoryMessage(object sender)
            : base(sender)
        {
        }

        public int DocumentId { get; set; }
    }
}
