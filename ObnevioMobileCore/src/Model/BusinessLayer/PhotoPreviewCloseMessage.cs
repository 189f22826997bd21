using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Asks the photo preview view to close.
    /// </summary>
    public class PhotoPreviewCloseMessage : MvxMessage
    {
        public PhotoPreviewCloseMessage(object sender)
            : base(sender)
        {
        }
    }
}
