using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Published when the tiles of a page finished (or started) downloading.
    /// </summary>
    public class AllTilesDownloadedMessage : MvxMessage
    {
        public AllTilesDownloadedMessage(object sender)
            : base(sender)
        {
        }

        public int PageId { get; set; }

        public bool DownloadComplete { get; set; }
    }
}
