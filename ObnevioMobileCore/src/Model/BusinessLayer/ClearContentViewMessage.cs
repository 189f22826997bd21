using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Asks the content pane to clear what it shows.
    /// </summary>
    public class ClearContentViewMessage : MvxMessage
    {
        public ClearContentViewMessage(object sender)
            : base(sender)
        {
        }
    }
}
