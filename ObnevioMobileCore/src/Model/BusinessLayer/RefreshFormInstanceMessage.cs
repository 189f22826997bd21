using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Asks the views of a form instance to refresh.
    /// </summary>
    public class RefreshFormInstanceMessage : MvxMessage
    {
        public RefreshFormInstanceMessage(object sender)
            : base(sender)
        {
        }

        public RefreshFormInstanceMessage(object sender, int instanceId)
            : base(sender)
        {
            InstanceId = instanceId;
        }

        public int InstanceId { get; set; }
    }
}
