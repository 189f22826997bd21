using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Published when the user signs out of the repository or the forms server; the managers
    /// clear what they hold for that session.
    /// </summary>
    public class LogoutMessage : MvxMessage
    {
        public LogoutMessage(object sender)
            : base(sender)
        {
        }

        public string RepoId { get; set; }

        public bool IsSessionTimeout { get; set; }

        public bool IsSwitchingRepository { get; set; }

        public bool IsSwitchingFormsServer { get; set; }

        public string FormsUrl { get; set; }
    }
}
