using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Published when the server blocked this device.
    /// </summary>
    public class DeviceBlockedMessage : MvxMessage
    {
        public DeviceBlockedMessage(object sender)
            : base(sender)
        {
        }
    }
}
