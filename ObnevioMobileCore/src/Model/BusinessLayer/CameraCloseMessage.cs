using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Asks the camera view to close.
    /// </summary>
    public class CameraCloseMessage : MvxMessage
    {
        public CameraCloseMessage(object sender)
            : base(sender)
        {
        }
    }
}
