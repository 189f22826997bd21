using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Asks a folder listing to scroll to a row.
    /// </summary>
    public class ScrollFolderListingMessage : MvxMessage
    {
        public ScrollFolderListingMessage(object sender)
            : base(sender)
        {
        }

        public int FolderEntryId { get; set; }

        public int RowNum { get; set; }
    }
}
