using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Published with the current version number of a document.
    /// </summary>
    public class VersionNumberMessage : MvxMessage
    {
        public VersionNumberMessage(object sender)
            : base(sender)
        {
        }

        public int DocumentId { get; set; }

        public int VersionNum { get; set; }
    }
}
