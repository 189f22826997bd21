using System;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// When the entry's data was last brought up to date from the repository.
    /// </summary>
    public partial class Entry
    {
        private DateTime _refreshedTime;

        /// <summary>
        /// Setting it tells the listeners that the entry was refreshed.
        /// </summary>
        public DateTime RefreshedTime
        {
            get { return _refreshedTime; }
            set
            {
                _refreshedTime = value;
                OnRefreshed(new EntryRefreshedEventArgs(this));
            }
        }

        /// <summary>
        /// Records the refresh time without telling the listeners.
        /// </summary>
        public void SetRefreshTimeSilently(DateTime time)
        {
            _refreshedTime = time;
        }
    }
}
