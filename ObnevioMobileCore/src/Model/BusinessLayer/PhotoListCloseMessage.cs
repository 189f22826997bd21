using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Asks the photo list view to close.
    /// </summary>
    public class PhotoListCloseMessage : MvxMessage
    {
        public PhotoListCloseMessage(object sender)
            : base(sender)
        {
        }
    }
}
