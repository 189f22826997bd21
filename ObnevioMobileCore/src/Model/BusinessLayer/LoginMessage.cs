using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Published after a sign-in completed.
    /// </summary>
    public class LoginMessage : MvxMessage
    {
        public LoginMessage(object sender)
            : base(sender)
        {
        }
    }
}
