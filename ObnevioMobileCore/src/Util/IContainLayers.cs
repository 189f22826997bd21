/*
 * An observable set of map layers, a loaded flag, and an event for that flag's changes.
 */
using System;

namespace Obnevio.Mobile.Core.Util
{
    public interface IContainLayers
    {
        System.Collections.ObjectModel.ObservableCollection<MapLayer> Layers { get; }
        bool LayersLoaded { get; }

        event EventHandler LayersLoadedChanged;
    }
}
