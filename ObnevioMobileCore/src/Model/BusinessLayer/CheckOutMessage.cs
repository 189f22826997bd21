using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Published when a document was checked out or in.
    /// </summary>
    public class CheckOutMessage : MvxMessage
    {
        public CheckOutMessage(object sender)
            : base(sender)
        {
        }

        public int DocumentId { get; set; }
    }
}
