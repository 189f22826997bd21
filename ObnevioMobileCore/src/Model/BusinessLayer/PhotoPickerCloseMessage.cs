using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Asks the photo picker view to close.
    /// </summary>
    public class PhotoPickerCloseMessage : MvxMessage
    {
        public PhotoPickerCloseMessage(object sender)
            : base(sender)
        {
        }
    }
}
