using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Published when a document view closes.
    /// </summary>
    public class DocumentCloseMessage : MvxMessage
    {
        public DocumentCloseMessage(object sender)
            : base(sender)
        {
        }

        public int DocumentId { get; set; }
    }
}
