/*
 * Builds a map picker over geo-located items. Each item is wrapped in a SimpleClusterViewModel,
 * the user selects one, and OK returns that item with a description. Selecting a cluster
 * highlights it, enables OK and starts an address lookup that fills Description when a location
 * API provider is registered. The constructor also computes the initial map centre and zoom from
 * all pins. It places the longitude centre opposite the widest empty arc, so pins on both sides of
 * ±180 stay framed together.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public class GeoLocationPickerDialogResult : BaseDialogResult
    {
        public IHasGeoLocation SelectedLocation { get; set; }

        public string Description { get; set; }
    }

    /// <summary>
    /// Wraps one geo-located item for the map; position and AlternateTitle read through to the
    /// item, while Title and Count are fixed at empty and 0.
    /// </summary>
    public class SimpleClusterViewModel : BaseViewModel, IClusterViewModel
    {
        private bool _highlighted;

        public IHasGeoLocation GeoLocationObject { get; set; }

        public bool Highlighted
        {
            get => _highlighted;
            set
            {
                // Raises the change on every set, even when the value is unchanged.
                _highlighted = value;
                RaisePropertyChanged("Highlighted");
            }
        }

        public double Latitude => GeoLocationObject.Latitude;

        public double Longitude => GeoLocationObject.Longtitude;

        public string AlternateTitle => GeoLocationObject.Description;

        public string Title => "";

        public int Count => 0;
    }

    public class GeoLocationPickerDialogViewModel : BaseDialogViewModel<GeoLocationPickerDialogResult>
    {
        public GeoLocationPickerDialogViewModel(IEnumerable<IHasGeoLocation> entries, IHasGeoLocation selectedEntry = null)
        {
            // A provider from the factory takes precedence over a directly registered one; with
            // neither, the field stays null and address lookups do nothing. It is resolved before
            // the clusters are built because selecting one during that projection already starts a
            // lookup.
            if (Mvx.IoCProvider.CanResolve<ILocationApiProviderFactory>())
            {
                _locationApiProvider = Mvx.IoCProvider.Resolve<ILocationApiProviderFactory>().GetLocationApiProvider();
            }
            else if (Mvx.IoCProvider.CanResolve<ILocationApiProvider>())
            {
                _locationApiProvider = Mvx.IoCProvider.Resolve<ILocationApiProvider>();
            }

            Clusters = entries.Select((entry) =>
            {
                // Items are matched to selectedEntry by reference. A match becomes the selection
                // through the setter, which enables OK and starts an address lookup.
                IClusterViewModel viewmodel = new SimpleClusterViewModel
                {
                    GeoLocationObject = entry,
                    Highlighted = entry == selectedEntry
                };
                if (viewmodel.Highlighted)
                {
                    SelectedClusterViewModel = viewmodel;
                }
                return viewmodel;
            }).ToList();
            Title = Strings.UI_LOCATION;

            // A single pin is selected automatically when no selection was given.
            if (Clusters.Count == 1 && SelectedClusterViewModel == null)
            {
                SelectedClusterViewModel = Clusters[0];
            }

            SetInitMapLocation();
        }

        private ILocationApiProvider _locationApiProvider;

        public List<IClusterViewModel> Clusters { get; set; }

        private IClusterViewModel _selectedClusterViewModel;

        public IClusterViewModel SelectedClusterViewModel
        {
            get => _selectedClusterViewModel;
            set
            {
                // Unhighlights the old cluster and highlights the new one. Only a non-null
                // selection enables OK and triggers a lookup; clearing to null leaves OKEnabled as
                // it was.
                if (_selectedClusterViewModel == value)
                {
                    return;
                }
                if (_selectedClusterViewModel != null)
                {
                    _selectedClusterViewModel.Highlighted = false;
                }
                _selectedClusterViewModel = value;
                RaisePropertyChanged("SelectedClusterViewModel");
                if (_selectedClusterViewModel != null)
                {
                    _selectedClusterViewModel.Highlighted = true;
                    OKEnabled = true;
                    AddressLookup();
                }
            }
        }

        public ICommand SelectEntryCommand
        {
            get => new MvxCommand<IClusterViewModel>((entry) => { SelectedClusterViewModel = entry; });
        }

        public string Message
        {
            // The wording differs when there is exactly one pin.
            get => Clusters.Count == 1
                   ? Strings.UI_GEOLOCATION_SINGLE_PICKER_MESSAGE
                   : Strings.UI_GEOLOCATION_PICKER_MESSAGE;
        }

        public string DescriptionTitle
        {
            get => Strings.UI_GEOLOCATION_DESCRIPTION;
        }

        public string DescriptionHint => Strings.UI_GEOLOCATION_DESCRIPTION_HINT;

        public string Description { get; set; }

        public string DescriptionNote { get => Strings.UI_GEOLOCATION_DESCRIPTION_NOTE; }

        /// <summary>
        /// Read from the user settings on every access.
        /// </summary>
        public bool CanShowMap => Mvx.IoCProvider.Resolve<IUserSettingsManager>().CanShowMapControl;

        /// <summary>
        /// The centre (latitude, longitude) and the zoom level are set once by SetInitMapLocation
        /// and keep their defaults when there are no pins.
        /// </summary>
        public Tuple<double, double> InitMapCenter;
        public int InitZoomLevel;

        private async void AddressLookup()
        {
            if (SelectedClusterViewModel != null && _locationApiProvider != null)
            {
                Tuple<double, double> locationTuple = new Tuple<double, double>(SelectedClusterViewModel.Latitude,
                    SelectedClusterViewModel.Longitude);

                // The setter does not await this method. A non-null address replaces any
                // Description already entered, while null leaves it unchanged.
                string addressString = await _locationApiProvider.DoAddressSearchAsync(locationTuple);
                if (addressString != null)
                {
                    Description = addressString;
                    RaisePropertyChanged(() => Description);
                }
            }
        }

        private void SetInitMapLocation()
        {
            if (Clusters.Count == 0)
            {
                return;
            }
            if (Clusters.Count == 1)
            {
                InitMapCenter = new Tuple<double, double>(Clusters[0].Latitude, Clusters[0].Longitude);
                InitZoomLevel = 15;
                return;
            }

            // The latitude centre is the midpoint of the extremes; the longitude centre is placed
            // opposite the widest empty arc. The SortedSet also drops duplicate longitudes.
            double centreLongitude = 0.0;
            double centreLatitude = 0.0;
            double minLatitude = 90;
            double maxLatitude = -90;
            SortedSet<double> longitudeSortedSet = new SortedSet<double>();

            foreach (IClusterViewModel cluserVM in Clusters)
            {
                if (maxLatitude < cluserVM.Latitude)
                {
                    maxLatitude = cluserVM.Latitude;
                }
                if (minLatitude > cluserVM.Latitude)
                {
                    minLatitude = cluserVM.Latitude;
                }
                longitudeSortedSet.Add(cluserVM.Longitude);
            }
            centreLatitude = (minLatitude + maxLatitude) / 2;

            var longitudes = longitudeSortedSet.ToList();
            double longitudeMaxGap = 0;
            int longitudeMaxGapStartingIndex = 0;
            for (int i = 0; i < longitudes.Count; i += 1)
            {
                double gap = 0;
                if (i == longitudes.Count - 1)
                {
                    // The last gap wraps around to the first longitude plus 360. For pins at -170
                    // and 170 the gaps are 340 and 20, so the widest gap starts at index 0.
                    gap = longitudes[0] + 360 - longitudes[i];

                }
                else
                {
                    gap = longitudes[i + 1] - longitudes[i];
                }
                if (gap > longitudeMaxGap)
                {
                    longitudeMaxGap = gap;
                    longitudeMaxGapStartingIndex = i;
                }
            }
            // Adds 180 to the gap's midpoint to land opposite it and wraps the result into -180 to
            // 180. Continuing the example, -170 + 340/2 = 0, then (0 + 360) % 360 - 180 = -180,
            // which lies between the two pins.
            centreLongitude = ((longitudes[longitudeMaxGapStartingIndex] + longitudeMaxGap / 2) + 180 + 180 ) % 360 - 180;
            InitMapCenter = new Tuple<double, double>(centreLatitude, centreLongitude);

            // Both spans are widened by 10%. The longitude span is everything outside the widest
            // gap, so in the example it is (360 - 340) * 1.1 = 22.
            double latitudeSpan = (maxLatitude - minLatitude) * 1.1;
            double longitueSpan = (360 - longitudeMaxGap) * 1.1;

            // because longitude range is twice of latitude's; and when the view is horizontal, we have two extra map squares to utilize.
            // source: https://msdn.microsoft.com/en-us/library/azure/jj158958.aspx
            double latitudeLevel = Math.Log(90.0 / latitudeSpan, 2);
            double longitudeLevel = Math.Log(360 / longitueSpan, 2);

            // Each zoom level halves the visible range; the tighter of the two levels is used,
            // rounded down and never below 0.
            // Pins that all share one point get the same fixed zoom as a single location.
            double zoomLevel = Math.Min(latitudeLevel, longitudeLevel);
            // Example: latitudes 10 and 30 give a span of 22 and a level of log2(90/22) ≈ 2.03.
            // With the longitude level log2(360/22) ≈ 4.03, the minimum floors to zoom 2. If only
            // one span is zero, its level is infinite and the other level decides.
            InitZoomLevel = double.IsInfinity(zoomLevel) ? 15 : (int)Math.Max(Math.Floor(zoomLevel), 0);
        }

        protected override void OK()
        {
            // A selection that is not a SimpleClusterViewModel, or no selection, gives a null
            // SelectedLocation.
            Result = new GeoLocationPickerDialogResult
            {
                SelectedLocation = (SelectedClusterViewModel as SimpleClusterViewModel)?.GeoLocationObject,
                Description = Description
            };
            base.OK();
        }
    }
}
