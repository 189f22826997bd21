// Stands in for MvvmCross 6.4: MvvmCross.ViewModels.MvxObservableCollection<T> (namespace MvvmCross.ViewModels).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace MvvmCross.ViewModels
{
    /// <summary>
    /// An ObservableCollection with range operations that raise one Reset instead of one event per item.
    /// </summary>
    public class MvxObservableCollection<T> : ObservableCollection<T>
    {
        private bool _suppressEvents;

        public MvxObservableCollection()
        {
        }

        public MvxObservableCollection(IEnumerable<T> items)
            : base(items)
        {
        }

        public void AddRange(IEnumerable<T> items)
        {
            ChangeSilently(() =>
            {
                foreach (var item in items.ToList())
                {
                    Add(item);
                }
            });
        }

        public void ReplaceWith(IEnumerable<T> items)
        {
            ChangeSilently(() =>
            {
                var list = items.ToList();
                Clear();
                foreach (var item in list)
                {
                    Add(item);
                }
            });
        }

        public void RemoveItems(IEnumerable<T> items)
        {
            ChangeSilently(() =>
            {
                foreach (var item in items.ToList())
                {
                    Remove(item);
                }
            });
        }

        private void ChangeSilently(System.Action change)
        {
            _suppressEvents = true;
            try
            {
                change();
            }
            finally
            {
                _suppressEvents = false;
            }
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!_suppressEvents)
            {
                base.OnCollectionChanged(e);
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (!_suppressEvents)
            {
                base.OnPropertyChanged(e);
            }
        }
    }
}
