using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Asks the album view to close.
    /// </summary>
    public class CloseAlbumViewMessage : MvxMessage
    {
        public CloseAlbumViewMessage(object sender)
            : base(sender)
        {
        }
    }
}
