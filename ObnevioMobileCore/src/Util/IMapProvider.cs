/*
 * Disposable map view abstraction. It carries clusters with a click command, map click and
 * long-click commands, toggles for current location, satellite and night view, and a search center
 * with radius. ZoomLevel, MapCenter and PositionMovedByUser are read-only and each has a change
 * event, SetMapViewRegionAsync sets center and zoom, and ConvertGeoLocationToViewUnit maps a
 * coordinate tuple into view units alongside Width and Height.
 */
using Obnevio.Mobile.Core.ViewModel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Obnevio.Mobile.Core.Util
{
    public interface IMapProvider : IDisposable
    {
        MapProviderType ProviderType { get; }

        IList<IClusterViewModel> Clusters { get; set; }

        ICommand ClusterClickedCommand { get; set; }

        ICommand MapClickedCommand { get; set; }

        ICommand MapLongClickedCommand { get; set; }

        bool ShowCurrentLocation { get; set; }

        Tuple<double, double> CurrentLocation { get; set; }

        bool ShowSatellite { get; set; }

        bool SupportSwitchMapStyle { get; }

        bool ShowNightView { get; set; }

        Tuple<double, double> SearchCenter { get; set; }

        bool ShowSearchCenter { get; set; }

        double SearchRadius { get; set; }

        /// <summary>
        /// IsTracking is settable and also raises IsTrackingChanged, unlike the read-only
        /// ZoomLevel, MapCenter and PositionMovedByUser, which only notify.
        /// </summary>
        bool IsTracking { get; set; }

        event EventHandler IsTrackingChanged;

        bool PositionMovedByUser { get; }

        event EventHandler PositionMovedByUserChanged;

        double ZoomLevel { get; }

        event EventHandler ZoomLevelChanged;

        Tuple<double, double> MapCenter { get; }

        event EventHandler MapCenterChanged;

        Task SetMapViewRegionAsync(Tuple<double, double> center, double zoom);

        double Width { get; }

        double Height { get; }

        Task<Tuple<double,double>> ConvertGeoLocationToViewUnit(Tuple<double, double> tuple);
    }
}
