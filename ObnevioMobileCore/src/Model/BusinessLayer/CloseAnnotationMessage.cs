using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Asks the annotation views of a document to close.
    /// </summary>
    public class CloseAnnotationMessage : MvxMessage
    {
        public CloseAnnotationMessage(object sender)
            : base(sender)
        {
        }

        public int DocumentId { get; set; }
    }
}
