using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Asks the views of a document to close.
    /// </summary>
    public class CloseViewMessage : MvxMessage
    {
        public CloseViewMessage(object sender)
            : base(sender)
        {
        }

        public int DocumentId { get; set; }
    }
}
