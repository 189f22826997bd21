using System.Collections.Generic;
using MvvmCross.ViewModels;
using Obnevio.Mobile.Core.Model.BusinessLayer;

namespace Obnevio.Mobile.Core.ViewModel
{
    /// <summary>
    /// A map marker for the entries grouped under it. The marker sits where its first entry is,
    /// since entries join a cluster by their distance to that position.
    /// </summary>
    public class ClusterViewModel : MvxNotifyPropertyChanged, IClusterViewModel
    {
        private bool _highlighted;

        public List<Entry> Entries { get; } = new List<Entry>();

        public bool Highlighted
        {
            get { return _highlighted; }
            set
            {
                _highlighted = value;
                RaisePropertyChanged(() => Highlighted);
            }
        }

        public double Latitude => Entries.Count > 0 ? Entries[0].Entity.Latitude : 0;

        public double Longitude => Entries.Count > 0 ? Entries[0].Entity.Longitude : 0;

        /// <summary>
        /// The entry's name for a single entry; the number of entries for a group.
        /// </summary>
        public string Title => Entries.Count == 1 ? Entries[0].Entity.Name : Entries.Count.ToString();

        public int Count => Entries.Count;

        public void AddEntry(Entry entry)
        {
            Entries.Add(entry);
            RaisePropertyChanged(() => Count);
            RaisePropertyChanged(() => Title);
        }
    }
}
