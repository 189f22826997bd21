using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Published when the tutorial closes.
    /// </summary>
    public class TutorialCloseMessage : MvxMessage
    {
        public TutorialCloseMessage(object sender)
            : base(sender)
        {
        }
    }
}
