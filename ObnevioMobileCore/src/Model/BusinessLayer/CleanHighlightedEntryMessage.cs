using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Asks the listings to clear the highlight of an entry (EntryID) or of a form row
    /// (StringEntryId); IsEntryListing tells which kind of listing it is meant for.
    /// </summary>
    public class CleanHighlightedEntryMessage : MvxMessage
    {
        public CleanHighlightedEntryMessage(object sender)
            : base(sender)
        {
        }

        public CleanHighlightedEntryMessage(object sender, int entryId)
            : base(sender)
        {
            EntryID = entryId;
        }

        public CleanHighlightedEntryMessage(object sender, string stringEntryId)
            : base(sender)
        {
            StringEntryId = stringEntryId;
        }

        public int EntryID { get; set; }

        public string StringEntryId { get; set; }

        public bool IsEntryListing { get; set; }
    }
}
