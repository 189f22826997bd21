using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Asks the on-boarding view to close.
    /// </summary>
    public class CloseOnBoardingViewMessage : MvxMessage
    {
        public CloseOnBoardingViewMessage(object sender)
            : base(sender)
        {
        }
    }
}
