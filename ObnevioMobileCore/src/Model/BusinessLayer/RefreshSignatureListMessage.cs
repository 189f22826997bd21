using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Asks the signature list of a document to refresh.
    /// </summary>
    public class RefreshSignatureListMessage : MvxMessage
    {
        public RefreshSignatureListMessage(object sender)
            : base(sender)
        {
        }

        public int DocumentId { get; set; }

        public List<int> EntryIds { get; set; }
    }
}
