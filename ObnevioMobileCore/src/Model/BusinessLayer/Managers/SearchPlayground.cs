using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Search;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers
{
    /// <summary>
    /// Model behind Quick Search, Advance Search, and Location Based Search.
    /// No connection to network needed directly faciliate any search.
    /// Also no persistence across opening and closing of the Search View.
    /// This allows for the tracking of multiple attributes, where one or more
    /// can be active to form a search request.
    /// </summary>
    public class SearchPlayground : MvxNotifyPropertyChanged
    {
        event EventHandler quickSearchOptionChanged;
        public event EventHandler QuickSearchOptionChanged
        {
            add
            {
                quickSearchOptionChanged += value;
            }
            remove
            {
                quickSearchOptionChanged -= value;
            }
        }

        QuickSearchOption _quickSearchOption;

        /// <summary>
        /// Options behind Quick Search String Bar.
        /// </summary>
        public QuickSearchOption QuickSearchOption
        {
            get
            {
                return _quickSearchOption;
            }
            set
            {
                _quickSearchOption = value;
                // Changes to this property are announced only through QuickSearchOptionChanged,
                // never through RaisePropertyChanged. The |= updates in SetSearchAttributes fire
                // the event once per flag.
                this.quickSearchOptionChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        string _searchString;
        /// <summary>
        /// Option behind Quick Search String bar.
        /// </summary>
        public string SearchString
        {
            get
            {
                return _searchString;
            }
            set
            {
                _searchString = value;
                this.RaisePropertyChanged(() => SearchString);
            }
        }

        /// <summary>
        /// Id of a Template to use for template search.
        /// </summary>
        public int TemplateSearchId { get; set; }

        /// <summary>
        /// whether search requires template search passed in TemplateSearchId
        /// </summary>
        public bool HasTemplateSearch { get; set; }

        /// <summary>
        /// whether search requires geo location search.
        /// If so, other Geo-Location is use to carry out a GPS-Only Search.
        /// </summary>
        public bool HasGeoLocationSearch { get; set; }

        /// <summary>
        /// Whether this search is for initializing and requries page transition.
        /// </summary>
        public bool SkipInitialSearch { get; set; }

        SearchDistance _distance;

        /// <summary>
        /// Distance to use for Location Based Search
        /// </summary>
        public SearchDistance Distance
        {
            get
            {
                return _distance;
            }
            set
            {
                _distance = value;
                this.RaisePropertyChanged(() => Distance);
            }
        }

        /// <summary>
        /// If true, will do search within the current map area of user's location.
        /// </summary>
        public bool UseCurrentMapArea { get; set; }

        /// <summary>
        /// Where the search center corresponding to the current map area.
        /// </summary>
        public Tuple<double, double> CurrentMapCenter { get; set; }

        /// <summary>
        /// Whether to do location search with use's current location.
        /// </summary>
        public bool UseCurrentLocation { get; set; }

        /// <summary>
        /// User's current location
        /// </summary>
        public Tuple<double, double> CurrentLocation { get; set; }

        string _searchLocationInput;

        /// <summary>
        /// Location search center of input.
        /// Whatever the result is, ILocationHelper can provide
        /// utility to get coordinates from location search input.
        /// </summary>
        public string SearchLocationInput
        {
            get
            {
                return _searchLocationInput;
            }
            set
            {
                _searchLocationInput = value;
                this.RaisePropertyChanged(() => SearchLocationInput);
            }
        }

        /// <summary>
        /// Most recently geocoder resolved location.
        /// Replaceable by coordinates string form from SearchLocationInput.
        /// </summary>
        [Obsolete]
        public double Latitude { get; set; }

        /// <summary>
        /// Most recently geocoder resolved location.
        /// Replaceable by coordinates string form from SearchLocationInput.
        /// </summary>
        [Obsolete]
        public double Longitude { get; set; }

        string _searchDescriptionString;

        /// <summary>
        /// String of recent search such as location comparison.
        /// </summary>
        public string SearchDescriptionString
        {
            get
            {
                return _searchDescriptionString;
            }
            set
            {
                _searchDescriptionString = value;
                this.RaisePropertyChanged(() => this.SearchDescriptionString);
            }
        }

        /// <summary>
        /// Name of recent chosen saved search.
        /// </summary>
        public string ChosenSavedSearch { get; set; }

        /// <summary>
        /// String description of XML of most recent Search.
        /// </summary>
        public string ChosenRecentSearch { get; set; }

        /// <summary>
        /// EntryId of current folder.
        /// </summary>
        public int CurrentFolderId { get; set; }

        /// <summary>
        /// MIME type of a preconfigured search such as QuickSearch;
        /// </summary>
        public string PreconfiguredSearchType { get; set; }

        /// <summary>
        /// Whether the preconfured saved search to be saved.
        /// </summary>
        public bool ShouldSavePreconfiguredSearch { get; set; }

        /// <summary>
        /// List of Template Field Search Entries.
        /// </summary>
        public RangeObservableCollection<FieldSearchEntry> TemplateFieldSearchEntries { get; set; } = new RangeObservableCollection<FieldSearchEntry>();

        public ObservableCollection<FieldSearchEntry> SupplementalFieldSearchEntries { get; set; } = new ObservableCollection<FieldSearchEntry>();

        public SearchPlayground()
        {
            // The initial options come from the user's saved quick-search setting. Setting them
            // raises QuickSearchOptionChanged, not PropertyChanged.
            QuickSearchOption = Mvx.IoCProvider.Resolve<IUserSettingsManager>().QuickSearchOption;
            SearchString = "";
        }

        /// <summary>
        /// Converts the current settings into search attributes.
        /// </summary>
        public List<SearchAttribute> GetSearchAttributes()
        {
            var searchAttributes = new List<SearchAttribute>();

            //Quick Search Options
            if (!String.IsNullOrWhiteSpace(SearchString)
                && ((QuickSearchOption & (QuickSearchOption.Text | QuickSearchOption.Name | QuickSearchOption.Field | QuickSearchOption.Annotation)) > 0))
            {
                searchAttributes.Add(
                    new BasicSearchAttribute()
                    {
                        BasicString = SearchString,
                        SearchText = (QuickSearchOption & QuickSearchOption.Text) > 0,
                        SearchFields = (QuickSearchOption & QuickSearchOption.Field) > 0,
                        SearchAnnotations = (QuickSearchOption & QuickSearchOption.Annotation) > 0,
                        SearchNames = (QuickSearchOption & QuickSearchOption.Name) > 0
                    });
            }

            //Current Folder Context
            if(CurrentFolderId > 0
                || (QuickSearchOption & QuickSearchOption.CurrentFolder) == 0)
            {
                // A folder scope is added when a current folder is known or the CurrentFolder flag
                // is off. With the flag on, the path is CurrentFolderId; with it off, the root
                // entry's ID is used, so searches default to the whole repository. With the flag
                // on and CurrentFolderId at zero or below, no folder attribute is added at all.
                searchAttributes.Add(new WithinFolderSearchAttribute()
                {
                    Path = ((QuickSearchOption & QuickSearchOption.CurrentFolder) > 0
                        ? CurrentFolderId
                        : Mvx.IoCProvider.Resolve<IContextManager>().RootEntry.Entity.EntryID).ToString()
                });
            }

            //Template Search
            if (HasTemplateSearch)
            {
                // The template is looked up by id each time; the template field entries are passed
                // as the live collection, not a copy.
                searchAttributes.Add(new TemplateSearchAttribute()
                {
                    Template = Mvx.IoCProvider.Resolve<ITemplateManager>().GetTemplate(TemplateSearchId),
                    FieldSearchEntries = TemplateFieldSearchEntries
                });
            }

            //Field Search
            if (SupplementalFieldSearchEntries != null && SupplementalFieldSearchEntries.Count > 0)
            {
                foreach (var fieldsearchEntry in SupplementalFieldSearchEntries)
                {
                    searchAttributes.Add(new FieldSearchAttribute()
                    {
                        FieldSearchEntry = fieldsearchEntry
                    });
                }
            }

            //Location Search
            if (HasGeoLocationSearch)
            {
                //if useCurrentLocation
                //then picks the most current Latitude Longitude
                searchAttributes.Add(
                        new GeoLocationSearchAttribute()
                        {
                            Point = new GeoPoint()
                            {
                                Latitude = UseCurrentLocation ? CurrentLocation.Item1 : Latitude,
                                Longitude = UseCurrentLocation ? CurrentLocation.Item2 : Longitude
                            },
                            Distance = Distance.ToMeter(),
                            UseCurrentLocation = this.UseCurrentLocation,
                            GeoText = this.SearchDescriptionString
                        }
                    );
            }
            return searchAttributes;
        }

        public void ResetSearchSettings()
        {
            //reset basic settings
            SearchString = "";
            // Zero clears every flag, including CurrentFolder.
            QuickSearchOption = 0;
            HasTemplateSearch = false;
            TemplateSearchId = 0;
            TemplateFieldSearchEntries.Clear();
            SupplementalFieldSearchEntries.Clear();
            HasGeoLocationSearch = false;
        }

        /// <summary>
        /// Sets passed in attributes as the attributes to be used to make a search.
        /// Retrieves necessary arguments for search.
        /// </summary>
        public void SetSearchAttributes(List<SearchAttribute> attributes)
        {
            // Reset first so the incoming attributes fully replace the settings instead of merging
            // with them. Location fields such as UseCurrentLocation, CurrentLocation and Distance
            // are not reset, so they carry over.
            var previousTemplateFieldSearchEntries = TemplateFieldSearchEntries.ToList();
            ResetSearchSettings();
            // Attributes are applied in list order. A later BasicSearchAttribute overwrites
            // SearchString but only adds flags, and a later geo attribute overwrites the location
            // values.
            foreach (var attr in attributes)
            {
                if (attr is BasicSearchAttribute)
                {
                    BasicSearchAttribute basicSearchAttribute = attr as BasicSearchAttribute;
                    SearchString = basicSearchAttribute.BasicString;
                    if(basicSearchAttribute.SearchText)
                    {
                        QuickSearchOption |= QuickSearchOption.Text;
                    }
                    if (basicSearchAttribute.SearchFields)
                    {
                        QuickSearchOption |= QuickSearchOption.Field;
                    }
                    if (basicSearchAttribute.SearchAnnotations)
                    {
                        QuickSearchOption |= QuickSearchOption.Annotation;
                    }
                    if (basicSearchAttribute.SearchNames)
                    {
                        QuickSearchOption |= QuickSearchOption.Name;
                    }
                }
                else if(attr is WithinFolderSearchAttribute)
                {
                    WithinFolderSearchAttribute withinFolderSearchAttribute = attr as WithinFolderSearchAttribute;
                    int path = 0;
                    // CurrentFolder is restored only when the stored path parses as an integer
                    // equal to the known current folder. A root-folder path leaves the flag off,
                    // which matches how GetSearchAttributes writes it.
                    if(int.TryParse(withinFolderSearchAttribute.Path, out path)
                        && CurrentFolderId > 0
                        && CurrentFolderId == path)
                    {
                        QuickSearchOption |= QuickSearchOption.CurrentFolder;
                    }
                }
                else if (attr is TemplateSearchAttribute)
                {
                    TemplateSearchAttribute templateSearchAttribute = attr as TemplateSearchAttribute;
                    // A template attribute without a resolved template is ignored, leaving
                    // template search off.
                    if (templateSearchAttribute.Template != null)
                    {
                        HasTemplateSearch = true;
                        TemplateSearchId = templateSearchAttribute.Template.ID;
                        if(templateSearchAttribute.FieldSearchEntries != null)
                        {
                            TemplateFieldSearchEntries.AddRange(ReferenceEquals(templateSearchAttribute.FieldSearchEntries, TemplateFieldSearchEntries)
                                ? (IEnumerable<FieldSearchEntry>)previousTemplateFieldSearchEntries
                                : templateSearchAttribute.FieldSearchEntries);
                        }
                    }
                }
                else if (attr is FieldSearchAttribute)
                {
                    FieldSearchAttribute fieldSearchAttribute = attr as FieldSearchAttribute;
                    SupplementalFieldSearchEntries.Add(fieldSearchAttribute.FieldSearchEntry);
                }
                else if (attr is GeoLocationSearchAttribute)
                {
                    GeoLocationSearchAttribute geoLocationSearchAttribute = attr as GeoLocationSearchAttribute;
                    // For a current-location search, the user's present CurrentLocation takes
                    // priority over the saved point, so the search is re-centred where the user is
                    // now. If neither is available, Latitude and Longitude keep their
                    // reset-independent previous values.
                    if (geoLocationSearchAttribute.UseCurrentLocation)
                    {
                        UseCurrentLocation = true;
                        SearchLocationInput = Strings.UI_CURRENT_LOCATION;
                        HasGeoLocationSearch = true;
                        if(CurrentLocation != null)
                        {
                            //CurrentLocation refers to user's current guessed location;
                            Latitude = CurrentLocation.Item1;
                            Longitude = CurrentLocation.Item2;
                        }
                        else if(geoLocationSearchAttribute.Point != null)
                        {
                            Latitude = geoLocationSearchAttribute.Point.Latitude;
                            Longitude = geoLocationSearchAttribute.Point.Longitude;
                        }
                        // This fills CurrentLocation so that GetSearchAttributes, which reads
                        // CurrentLocation when UseCurrentLocation is set, does not fail on null.
                        if(CurrentLocation == null)
                        {
                            CurrentLocation = new Tuple<double, double>(Latitude, Longitude);
                        }
                    }
                    else if (geoLocationSearchAttribute.Point != null)
                    {
                        HasGeoLocationSearch = true;
                        Latitude = geoLocationSearchAttribute.Point.Latitude;
                        Longitude = geoLocationSearchAttribute.Point.Longitude;
                        // The display input is rebuilt as "lat,lon", for example 45.5,-73.6,
                        // because no place name is kept in the attribute.
                        SearchLocationInput = FormattableString.Invariant($"{Latitude},{Longitude}");
                        UseCurrentLocation = false;
                    }

                    // An empty GeoText leaves the previous description in place.
                    if (!String.IsNullOrEmpty(geoLocationSearchAttribute.GeoText))
                    {
                        SearchDescriptionString = geoLocationSearchAttribute.GeoText;
                    }
                    // This snaps the stored distance in meters to the nearest default option. For
                    // example, 1200 m against options of 1000 m and 5000 m gives differences of
                    // 200 and 3800, so 1000 m is picked. A missing distance counts as 0 and picks
                    // the smallest option. With no options at all, Distance becomes null.
                    var result = Mvx.IoCProvider.Resolve<ISearchManager>().DefaultDistanceOptions
                        .Select(dist => new Tuple<SearchDistance, double>(dist, Math.Abs(geoLocationSearchAttribute.Distance.GetValueOrDefault() - dist.ToMeter())))
                        .OrderBy(tup => tup.Item2)
                        .FirstOrDefault();
                    Distance = result?.Item1;
                }
            }
        }

        public string GetSearchXml()
        {
            var attrs = GetSearchAttributes();
            // The fragments are concatenated with no wrapper element; SetSearchXmlAsync adds a
            // Root element so this form can be parsed back.
            string xmlString = string.Join("", attrs.Select(attr => attr.ToXml()));
            return xmlString;
        }

        public async Task SetSearchXmlAsync(string xml)
        {
            try
            {
                // The wrapper gives the possibly multi-element fragment a single root so XDocument
                // can parse it.
                xml = "<Root>" + xml + "</Root>";
                var attributes = new List<SearchAttribute>();
                var xmldoc = XDocument.Parse(xml);
                foreach (XElement element in xmldoc.Element("Root").Elements())
                {
                    // Only Attribute elements with an ID are read. Child elements become
                    // name-to-text entries, and a repeated child name keeps the last value.
                    if (element.Name == "Attribute")
                    {
                        var idXAttr = element.Attribute("ID");
                        if (idXAttr != null)
                        {
                            string attributeName = idXAttr.Value;
                            var entries = new Dictionary<string, string>();
                            foreach (XElement attributeEntry in element.Elements())
                            {
                                entries[attributeEntry.Name.LocalName] = attributeEntry.Value;
                            }
                            attributes.Add(await SearchAttribute.CreateSearchAttributeObjectAsync(attributeName, entries));
                        }
                    }
                }
                // Settings change only after the whole XML is parsed. Any exception, whether from
                // parsing or from attribute creation, is swallowed and leaves the current settings
                // untouched.
                SetSearchAttributes(attributes);
                return;
            }
            catch (Exception)
            {
            }
        }

        public Search.Search GetSearchObject()
        {
            // With the attributed-search add-on, all attributes are sent. Otherwise a QuickSearch
            // carries only the string, folder, template name and flags, so field and location
            // criteria are dropped.
            if(Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportAttributedSearch)
            {
                var attributedSearch = new AttributedAdvancedSearch();
                attributedSearch.Attributes.AddRange(GetSearchAttributes());
                return attributedSearch;
            }
            return new QuickSearch(SearchString,
            CurrentFolderId,
            HasTemplateSearch,
            TemplateSearchId > 0 ? Mvx.IoCProvider.Resolve<ITemplateManager>().GetTemplate(TemplateSearchId).Name : "",
            this.QuickSearchOption
            );
        }
    }
}
