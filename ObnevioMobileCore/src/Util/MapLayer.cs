/*
 * Bindable node in a tree of map layers. Name and IsVisible raise change notifications on every
 * set, even when the value is unchanged; the other properties raise none. SubLayers holds the
 * children, and HasSubLayers is computed on each read with no notification when that collection
 * changes.
 */
using MvvmCross.ViewModels;
using System.Collections.ObjectModel;

namespace Obnevio.Mobile.Core.Util
{
    public class MapLayer : MvxNotifyPropertyChanged
    {
        private string _name;

        private bool _isVisible;

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                _isVisible = value;
                RaisePropertyChanged(() => IsVisible);
            }
        }

        public bool CanChangeVisibility { get; set; }

        public int IndentLevel { get; set; }

        public ObservableCollection<MapLayer> SubLayers { get; } = new ObservableCollection<MapLayer>();

        public bool HasSubLayers => SubLayers.Count > 0;
    }
}
