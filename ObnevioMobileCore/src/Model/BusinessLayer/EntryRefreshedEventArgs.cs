using System;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    public class EntryRefreshedEventArgs : EventArgs
    {
        public EntryRefreshedEventArgs(Entry refreshedEntry)
        {
            RefreshedEntry = refreshedEntry;
            // Indexes start at -1 to mean the position is not known until the sender sets it.
            IndexWithinPage = -1;
            PageIndex = -1;
            EntryIndex = -1;
        }

        public Entry RefreshedEntry { get; private set; }

        /// <summary>
        /// The current object's index in current page
        /// </summary>
        public int IndexWithinPage { get; set; }

        /// <summary>
        /// The page where the current entry is in
        /// </summary>
        public int PageIndex { get; set; }

        /// <summary>
        /// the overall position of current entry that has been loaded by the manager
        /// </summary>
        public int EntryIndex { get; set; }

        /// <summary>
        /// The name of the property that just changed. This is set if the event is a UE from the entry 
        /// that this event contains.
        /// </summary>
        public string PropertyName { get; set; }

        /// <summary>
        /// Returns a copy of this <see cref="EntryRefreshedEventArgs"/> object.
        /// </summary>
        /// <returns></returns>
        public EntryRefreshedEventArgs Clone()
        {
            // PropertyName is not copied, so a clone always starts with it null.
            return new EntryRefreshedEventArgs(RefreshedEntry)
            {
                IndexWithinPage = IndexWithinPage,
                PageIndex = PageIndex,
                EntryIndex = EntryIndex
            };
        }
    }
}
