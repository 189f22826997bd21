/*
 * Keeps the customer's shared-file records, fetched from the share listing web service, and turns
 * them into grouped sections for display. A refresh, through RefreshListingTask or RefreshListing,
 * clears the cache and fetches records for the last login profile's customer. Each record is
 * converted into a SharedEntry. GroupResults then filters the cache by CurrentTab, groups it by
 * CurrentSortType into header-to-entries maps, and stamps each grouped entry with the current
 * sort. IsRefreshing blocks overlapping refreshes, and Initialized is cleared while a fetch is
 * under way and set again once it succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Localization;
using MvvmCross.Logging;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.SecureShare;
using Obnevio.Mobile.Core.Network.Listing.Entry;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Resources;


namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry
{
    public class SharedListing : Listing<SharedEntry>
    {
        /// <summary>
        /// Full cache of fetched records for every tab. TotalRows and CanRevoke read it directly,
        /// and GroupResults builds new lists from it without changing it.
        /// </summary>
        private List<SharedEntry> _allSharedList = new List<SharedEntry>();

        DateTimeCalculator DateTimeCalculator = new DateTimeCalculator();

        /// <summary>
        /// Marked initialized at once, so before any refresh the listing reads as ready with zero
        /// rows.
        /// </summary>
        public SharedListing()
            : base()
        {
            Initialized = true;
        }

        /// <summary>
        /// Counts every cached record whatever CurrentTab is, so the value can exceed the number of
        /// entries a grouped view shows.
        /// </summary>
        public override int TotalRows
        {
            get
            {
                return _allSharedList.Count;
            }
        }

        /// <summary>
        /// Clears the refresh flag and marks the listing initialized without touching the cache, so
        /// a later refresh is no longer blocked.
        /// </summary>
        public void StopRefreshing()
        {
            IsRefreshing = false;
            Initialized = true;
        }

        public SharedFilesTabType CurrentTab { get; set; }


        public SharedFilesSortType CurrentSortType { get; set; }

        public List<SharedFilesSortType> SortOptionList
        {
            get
            {
                return new List<SharedFilesSortType>
                {
                    SharedFilesSortType.RecipientName,
                    SharedFilesSortType.DateShared,
                    SharedFilesSortType.Expiration
                };
            }
        }

        /// <summary>
        /// True as soon as any cached record is expired. False for an empty cache or when none are
        /// expired.
        /// </summary>
        public bool CanRevoke
        {
            get 
            {
                foreach (SharedEntry sharedEntry in _allSharedList)
                {
                    if (sharedEntry.IsExpired)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Awaitable refresh that returns at once if a refresh is already running. On success the
        /// cache is rebuilt from the response rows in their received order and the listing is
        /// marked initialized. OnRefreshed is raised after either outcome.
        /// </summary>
        public override async Task RefreshListingTask()
        {
            if (IsRefreshing == true)
                return;
            IsRefreshing = true;
            Initialized = false;
            // Cleared before the request, so readers see an empty list while the request is in
            // flight and after a failed fetch.
            _allSharedList.Clear();

            GetShareListingWS wsObj = new GetShareListingWS(MvvmCross.Mvx.IoCProvider.Resolve<ILoginProfileManager>().LastLoginProfile.CustomerId);
            bool error = await wsObj.SendAsync();

            // On error Initialized stays false and IsRefreshing is cleared, so a later refresh
            // can try again.
            if (error == false)
            {
                foreach (SharedListingInfo data in wsObj.ResponseData)
                {
                    SharedEntry newEntry = new SharedEntry
                    {
                        Recipient = data.Recipient,
                        DateShared = data.SharedTime,
                        Expiration = data.ExpirationTime,
                        IsExpired = data.IsExpired,
                        FileInfos = data.FileInfos,
                        ShareId = data.ShareId,
                        FilesDownloaded = data.FilesDownloadedString,
                        Status = data.Status
                    };

                    _allSharedList.Add(newEntry);
                }

                IsRefreshing = false;
                Initialized = true;
                OnRefreshed();
            }
            else
            {
                IsRefreshing = false;
            }
            OnRefreshed();
        }

        /// <summary>
        /// Callback-based refresh with the same guard and reset as RefreshListingTask. The cache is
        /// filled inside the response callback, so the OnRefreshed raised right after sending may
        /// report the cleared, still-empty cache. A second OnRefreshed follows when a successful
        /// response arrives.
        /// </summary>
        public override async void RefreshListing()
        {
            if (IsRefreshing == true)
                return;
            IsRefreshing = true;
            Initialized = false;
            _allSharedList.Clear();

            GetShareListingWS wsObj = new GetShareListingWS(MvvmCross.Mvx.IoCProvider.Resolve<ILoginProfileManager>().LastLoginProfile.CustomerId);
            wsObj.AddResponseCallback((IWebService<IList<SharedListingInfo>> result) =>
            {
                // A failed response clears IsRefreshing so a later refresh can try again.
                if (result.HasError)
                {
                    IsRefreshing = false;
                    return;
                }
                // Each response row maps one-to-one to a SharedEntry, with the same field copies
                // as RefreshListingTask.
                foreach (SharedListingInfo data in wsObj.ResponseData)
                {
                    SharedEntry newEntry = new SharedEntry
                    {
                        Recipient = data.Recipient,
                        DateShared = data.SharedTime,
                        Expiration = data.ExpirationTime,
                        IsExpired = data.IsExpired,
                        FileInfos = data.FileInfos,
                        ShareId = data.ShareId,
                        FilesDownloaded = data.FilesDownloadedString,
                        Status = data.Status
                    };
                    _allSharedList.Add(newEntry);
                }
                IsRefreshing = false;
                Initialized = true;
                OnRefreshed();
            });
            wsObj.SendAsync();
           
            OnRefreshed();
        }


        /// <summary>
        /// Returns an empty map for an unrecognized tab or sort type. Example: with CurrentTab
        /// Active and CurrentSortType Expiration, only non-expired records are passed on, and they
        /// are grouped into expiration date buckets.
        /// </summary>
        public Dictionary<AdvGroupedListingHeader, List<SharedEntry>> GroupResults()
        {
            List<SharedEntry> list;

            //First trim down to only the active /inactive, or every file
            switch (CurrentTab)
            {
                case SharedFilesTabType.Active:
                    list = _allSharedList.FindAll(f => !f.IsExpired);
                    break;
                case SharedFilesTabType.Inactive:
                    list = _allSharedList.FindAll(f => f.IsExpired);
                    break;
                case SharedFilesTabType.AllFiles:
                    list = new List<SharedEntry>(_allSharedList);
                    break;
                default:
                    list = new List<SharedEntry>();
                    break;
            }

            //Then group by the type of sorting that we planned.
            switch (CurrentSortType)
            {
                case SharedFilesSortType.RecipientName:
                    return GroupByRecipientName(list);
                case SharedFilesSortType.DateShared:
                    return GroupBySharedDate(list);
                case SharedFilesSortType.Expiration:
                    return GroupByExpiration(list);
                default:
                    return new Dictionary<AdvGroupedListingHeader, List<SharedEntry>>();
            }
        }

        /// <summary>
        /// Keeps entries whose recipient's first character matches reg and that fit CurrentTab. The
        /// tab check agrees with the filtering GroupResults applies first. CurrentSort is set on
        /// the entry objects themselves, so the value stays on them in the cache.
        /// </summary>
        private List<SharedEntry> FindMatchesByRegexAndTab(Regex reg, List<SharedEntry> list)
        {
            List<SharedEntry> result = new List<SharedEntry>();
            foreach (SharedEntry item in list)
            {
                // Only the first character is tested, so each pattern acts as a single-character
                // class. For example, recipient "delta" tests "d" and matches num_AF_RegEx.
                if (reg.IsMatch(item.Recipient[0].ToString()))
                {
                    item.CurrentSort = CurrentSortType;
                    switch (CurrentTab)
                    {
                        case SharedFilesTabType.AllFiles:
                            result.Add(item);
                            break;
                        case SharedFilesTabType.Active:
                            if (!item.IsExpired)
                                result.Add(item);
                            break;
                        case SharedFilesTabType.Inactive:
                            if (item.IsExpired)
                                result.Add(item);
                            break;
                        default:
                            break;
                    }

                }
            }
            return result;
        }


        /// <summary>
        /// For name sort, have to check 4 different types of Regexs
        /// </summary>

        private Dictionary<AdvGroupedListingHeader, List<SharedEntry>> GroupByRecipientName(List<SharedEntry> list)
        {

            // Four buckets are tested in this order: digits with a-f, then g-m, then n-s, then
            // t-z, all case-insensitive. A recipient starting with any other character, such as
            // punctuation or a non-Latin letter, lands in no bucket and is left out of the result.
            Regex num_AF_RegEx = new Regex(@"^[a-f0-9]*?$", RegexOptions.IgnoreCase);
            Regex AG_RegEx = new Regex(@"^[g-m]*?$", RegexOptions.IgnoreCase);
            Regex HM_RegEx = new Regex(@"^[n-s]*?$", RegexOptions.IgnoreCase);
            Regex NR_RegEx = new Regex(@"^[t-z]*?$", RegexOptions.IgnoreCase);

            Dictionary<AdvGroupedListingHeader, List<SharedEntry>> map = new Dictionary<AdvGroupedListingHeader, List<SharedEntry>>();
            List<Regex> regList = new List<Regex>();
            regList.Add(num_AF_RegEx);
            regList.Add(AG_RegEx);
            regList.Add(HM_RegEx);
            regList.Add(NR_RegEx);


            foreach (Regex reg in regList)
            {

                string title = "";
                // The title is chosen by comparing against each pattern instance. The final else
                // covers NR_RegEx, since regList holds only these four patterns.
                if (reg.Equals(num_AF_RegEx))
                    title = "#,A-F";
                else if (reg.Equals(AG_RegEx))
                    title = "G-M";
                else if (reg.Equals(HM_RegEx))
                    title = "N-S";
                else
                    title = "T-Z";

                // Within a bucket, entries are sorted by the whole recipient string using the
                // default string comparer.
                List<SharedEntry> tempList = (from entry in FindMatchesByRegexAndTab(reg, list)
                                              orderby entry.Recipient
                                              select entry).ToList();

                // Empty buckets get no header. Only the first header added carries the shared-with
                // sort label, so the label appears once at the top. This holds even when the #,A-F
                // bucket is empty and G-M comes first.
                if (tempList.Count > 0)
                {
                    AdvGroupedListingHeader newHeader = new AdvGroupedListingHeader
                    {
                        Title = title,
                        SortString = map.Count == 0 ? Strings.UI_SHARED_SHARED_WITH : "",
                        UpArrow = false,
                        DownArrow = false,
                        ShowHeader = true,
                        CanShow = true,
                    };

                    map.Add(newHeader, tempList);
                }
            }

            return map;
        }

        /// <summary>
        /// All different types of grouping needed for SharedListing
        /// </summary>


        private Dictionary<AdvGroupedListingHeader, List<SharedEntry>> GroupBySharedDate(List<SharedEntry> list)
        {
            // Sorts newest first, then buckets entries by the friendly name of the date type
            // computed for DateShared. One header is created per distinct name, added in the order
            // the names are first met, and each bucket keeps the descending order.
            Dictionary<AdvGroupedListingHeader, List<SharedEntry>> map = new Dictionary<AdvGroupedListingHeader, List<SharedEntry>>();

            foreach (SharedEntry entry in (from s in list
                                           orderby s.DateShared descending
                                           select s).ToList())
            {
                entry.CurrentSort = CurrentSortType;
                string dateType = (DateTimeCalculator.CalculateOmniDueDateType(entry.DateShared)).ToFriendlyString();
                // The existing header is found by comparing Title text across the keys, a linear
                // scan per entry, because the matching key object is not otherwise at hand.
                AdvGroupedListingHeader foundHeader = (from s in map.Keys
                                                       where s.Title.Equals(dateType)
                                                       select s).FirstOrDefault();

                if (foundHeader != null)
                {
                    map[foundHeader].Add(entry);
                }
                else
                {
                    // New headers set only Title and SortString, unlike the name grouping, which
                    // also sets the arrow and visibility flags.
                    map.Add(new AdvGroupedListingHeader
                    {
                        Title = dateType,
                        SortString = Strings.UI_SHARED_DATE_SHARED,
                    }, new List<SharedEntry> { entry });
                }
            }

            return map;
        }

        /// <summary>
        /// Same bucketing as GroupBySharedDate, but keyed on Expiration, latest expiration first,
        /// with the expiration sort label on every header.
        /// </summary>
        private Dictionary<AdvGroupedListingHeader, List<SharedEntry>> GroupByExpiration(List<SharedEntry> list)
        {
            Dictionary<AdvGroupedListingHeader, List<SharedEntry>> map = new Dictionary<AdvGroupedListingHeader, List<SharedEntry>>();

            foreach (SharedEntry entry in (from s in list
                                           orderby s.Expiration descending
                                           select s).ToList())
            {
                entry.CurrentSort = CurrentSortType;
                string dateType = (DateTimeCalculator.CalculateOmniDueDateType(entry.Expiration)).ToFriendlyString();
                AdvGroupedListingHeader foundHeader = (from s in map.Keys
                                                       where s.Title.Equals(dateType)
                                                       select s).FirstOrDefault();

                if (foundHeader != null)
                {
                    map[foundHeader].Add(entry);
                }
                else
                {
                    map.Add(new AdvGroupedListingHeader
                    {
                        Title = dateType,
                        SortString = Strings.UI_SHARED_EXPIRATION,
                    }, new List<SharedEntry> { entry });
                }
            }

            return map;
        }

        /// <summary>
        /// Clears the displayed rows and the listing, then raises a refresh event with count 0. The
        /// shared cache and CurrentTab are left as they are.
        /// </summary>
        public void SetListToDisplay(SharedFilesTabType tabType)
        {
            Rows.Clear();
            ClearListing(true);
            OnRefreshed(new ListingRefreshedEventArgs<SharedEntry>(this, 0)); 
        }

        /// <summary>
        /// SharedFilesTabType.Current means keep the current tab, so passing it leaves CurrentTab
        /// unchanged.
        /// </summary>
        public void SetActiveTab(SharedFilesTabType tabType)
        {
            if (tabType != SharedFilesTabType.Current)
            {
                CurrentTab = tabType;
            }
        }
    }
}
