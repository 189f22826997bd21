/*
 * Shows the results of the search manager's current search. It follows the manager's
 * CurrentSearchChanged event and the active search's Refreshed event, and registers itself as the
 * manager's current result view model. Once a search has finished with a cache id, it initializes
 * its listing with that search's listing id. Streamed searches have their rows mirrored into
 * StreamedResults and are extended one page at a time through LoadMoreCommand. Close and Dispose
 * unsubscribe from the manager so that a discarded instance stops receiving search events.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Search;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Search;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Obnevio.Mobile.Core.Network.Listing;

namespace Obnevio.Mobile.Core.ViewModel.Listing
{
  using Search = Obnevio.Mobile.Core.Model.BusinessLayer.Search.Search;

  public class SearchResultListingViewModel : EntryListingViewModel<SearchListing>
  {
    #region Privates

    /// <summary>
    /// For streamed searches this holds rows 0 to TotalRows-1, copied from the listing indexer.
    /// </summary>
    public ObservableCollection<Model.BusinessLayer.Entry> StreamedResults { get; set; } = new ObservableCollection<Model.BusinessLayer.Entry>();
    #endregion

    #region CurrentSearch Handling

    /// <summary>
    /// There is no local backing field; every read and write goes through the search manager, so
    /// assigning null here clears the manager's current search.
    /// </summary>
    Search CurrentSearch
    {
      get => Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearch;
      set => Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearch = value;
    }

    /// <summary>
    /// Item1 is detached and Item2 attached, so only one search at a time can raise Refreshed into
    /// this instance.
    /// </summary>
    private void OnCurrentSearchChanged(object sender, Tuple<Search, Search> e)
    {
      if (e.Item1 != null)
        e.Item1.Refreshed -= OnSearchRefreshed;

      if (e.Item2 != null)
      {
        e.Item2.Refreshed += OnSearchRefreshed;
        Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchResultListingViewModel = this;
      }

      RefreshUi();
    }

    #endregion

    #region Implementation of BaseListingViewModel
    public override void RaiseToolbarPropertyChanged()
    {
    }

    /// <summary>
    /// Empty when there is no current search.
    /// </summary>
    public override string ID => CurrentSearch != null ? CurrentSearch.SearchCacheId : string.Empty;

    public override string EmptyString => Strings.UI_NO_RESULTS_FOUND;

    public override EntryListingType Type => EntryListingType.Search;
    #endregion

    #region Constructor

    public SearchResultListingViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
    {
      Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchChanged += OnCurrentSearchChanged;
      // A search that already exists before construction raises no change event, so it is hooked
      // here directly.
      if (CurrentSearch != null)
      {
        CurrentSearch.Refreshed += OnSearchRefreshed;
        Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchResultListingViewModel = this;
      }
    }

    #endregion

    #region Public Methods

    public void Close()
    {
      Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchChanged -= OnCurrentSearchChanged;
      OnCloseView(false, false);
    }

    public void ClearCurrentSearch()
    {
      if (CurrentSearch != null)
      {
        // Resets the search before detaching it from the manager.
        CurrentSearch.ResetSearch();
        CurrentSearch = null;
      }
    }

    public void ClearCurrentPlayground()
    {
      Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground = null;
    }

    /// <summary>
    /// Clears the manager's reference only when it still points here, so a newer result view model
    /// stays registered.
    /// </summary>
    public override void Dispose()
    {
      //remove self
      if (Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchResultListingViewModel == this)
        Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchResultListingViewModel = null;

      Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchChanged -= OnCurrentSearchChanged;

      if (CurrentSearch != null)
        CurrentSearch.Refreshed -= OnSearchRefreshed;

      base.Dispose();
    }

    #endregion

    #region Logic
    /// <summary>
    /// Asks the server for the row of the named entry in the source listing. A response of 0 or an
    /// error is ignored; any other value N scrolls to position N-1, so 5 scrolls to position 4.
    /// </summary>
    public override void KeyboardCommand(string entryName, int rowHint)
    {
      var cmd = new GetListingRowNumberByNameWS()
      {
        RequestData = new GetListingRowNumberByNameWSRequest()
        {
          listingId = SourceListing.ListingID,
          entryName = entryName,
          rowHint = rowHint
        }
      };
      cmd.AddResponseCallback(res =>
      {
        if(!res.HasError && res.ResponseData != 0)
          OnScrollListToPosition(new ScollListToPositionEventArgs() { Position = res.ResponseData - 1 });

      });

      cmd.Send();
    }

      /// <summary>
      /// When results are ready but the listing is missing or bound to a different search, the view
      /// model re-initializes with that search's listing id. UI bindings are refreshed in every
      /// case.
      /// </summary>
      private void OnSearchRefreshed(object sender, EventArgs e)
      {     
          if (ShowResults)
          {
              if (InternalListing == null || InternalListing.Search != CurrentSearch)
              {
            var parameter = new EntryListingViewModelParameter()
            {
              ListingID = SearchListing.GetListingID(CurrentSearch.SearchId),
              IsFirst = Context.IsFirst,
              ShowDocument = true,
              ShowFolder = true,
              IsFromLibrary = false
            };

                  OldInit(parameter);
              }
          }
          RefreshUi();
      }

    protected override void listing_Refreshed(object sender, EventArgs e)
    {
      base.listing_Refreshed(sender, e);

      //Don't let change notification get reset... a refresh always raises them.
      RaisePropertyChanged(() => ShowResultString);
      RaisePropertyChanged(() => SearchResultString);
      RaisePropertyChanged(() => CanLoadMore);

      // An uninitialized state empties StreamedResults. Otherwise, streamed rows are only
      // appended. For example, 20 held and TotalRows 35 adds this[20] through this[34]; nothing is
      // removed when TotalRows shrinks.
      InvokeOnMainThread(() =>
      {
        if(!Initialized)
          StreamedResults.Clear();
        else if(IsStreamed && TotalRows > StreamedResults.Count)
          for(int i = StreamedResults.Count; i < TotalRows; i++)
            StreamedResults.Add(this[i]);
      });
    }

    protected override void InternalInit(EntryListingViewModelParameter parameter)
    {
      base.InternalInit(parameter);

      if(InternalListing != null)
      {
        // The listing is bound to the current search before any page is requested.
        InternalListing.Search = CurrentSearch;
        // A fresh listing downloads page 0, and its refresh event fills the results. An already
        // initialized listing has StreamedResults rebuilt from scratch.
        if (!InternalListing.Initialized)
             InternalListing.DownloadPage(0);
        else
        {
          RaisePropertyChanged(() => IsStreamed);

          if (IsStreamed)
          {
            StreamedResults.Clear();
            if (TotalRows > StreamedResults.Count)
              for(int i = StreamedResults.Count; i < TotalRows; i++)
                StreamedResults.Add(this[i]);
          }
        }
      }
    }

    /// <summary>
    /// Search ids are passed on only for documents and only while a search exists; otherwise they
    /// are empty strings. InitPageNum is FirstHitPageNum minus one, so a first hit on page 3 opens
    /// at 2.
    /// </summary>
    public override Context GetContextForEntry(Model.BusinessLayer.Entry entry)
    {
      return new Context
      {
        ShowDocument = Context.ShowDocument,
        ShowFolder = Context.ShowFolder,
        SearchId = entry.Entity.IsDocument && CurrentSearch != null ? CurrentSearch.SearchId : string.Empty,
        MobileSearchCacheId = entry.Entity.IsDocument && CurrentSearch != null ? CurrentSearch.SearchCacheId : string.Empty,
        InitPageNum = entry.Entity.FirstHitPageNum - 1,
        InitAnnotationId = entry.Entity.AnnId
      };
    }

    #endregion

    #region Bindings

    public string CancelButtonText => Strings.UI_CANCEL;

    /// <summary>
    /// The search is captured locally because CurrentSearch is cleared before CancelSearch runs;
    /// the command then navigates back.
    /// </summary>
    public ICommand CancelSearchCommand => new MvxCommand(() =>
    {
      if(CurrentSearch == null)
        return;

      Search search = CurrentSearch;
      CurrentSearch = null;
      search.CancelSearch();
      BackCommand.Execute(null);
    });

    /// <summary>
    /// Quick and attributed advanced searches are always editable; saved searches are editable only
    /// when the detailed saved search addon setting is on.
    /// </summary>
    public bool CanEditSearch => CurrentSearch is QuickSearch || CurrentSearch is AttributedAdvancedSearch ||
                                 (CurrentSearch is SavedSearch &&
                                  Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportDetailedSavedSearch);

    public string EditSearchText => Strings.UI_EDIT_SEARCH;

    public ICommand EditSearchCommand => new MvxCommand(() =>
    {
      NavigatePublic<CreateSearchViewModel, CreateSearchViewModelParameter>(
        new CreateSearchViewModelParameter
        {
          StackType = StackType,
          HighlightedGroupId = HighlightedGroupId,
          HighlightedChildId = HighlightedChildId,
          IsEditingSearch = true,
        }
      );
    });

    /// <summary>
    /// Re-raises every search-derived property, since they are computed from search state on each
    /// read and have no backing fields to notify on.
    /// </summary>
    void RefreshUi()
    {
      RaisePropertyChanged(() => InProgress);
      RaisePropertyChanged(() => ShouldShowMenu);
      RaisePropertyChanged(() => ShowResults);
      RaisePropertyChanged(() => Initialized);
      RaisePropertyChanged(() => IsLoading);
      RaisePropertyChanged(() => IsEmpty);
      RaisePropertyChanged(() => IsStreamed);
    }

    public bool InProgress => CurrentSearch != null && CurrentSearch.InProgress;

    /// <summary>
    /// Results show only after the search has finished and has a non-blank cache id.
    /// </summary>
    public bool ShowResults => !InProgress && CurrentSearch != null && !string.IsNullOrWhiteSpace(CurrentSearch.SearchCacheId);

    public string SearchResultString
    {
      get
      {
        if(TotalRows == 0)
          return Strings.UI_NO_RESULTS_FOUND;

        if (TotalRows != 1)
          return string.Format(Strings.UI_ENTRIES_FOUND, TotalRows);

        return Strings.UI_ENTRY_FOUND;
      }
    }

    /// <summary>
    /// ShowResults short-circuits first, so CurrentSearch is non-null when Streamed is read.
    /// Streamed searches hide the count string.
    /// </summary>
    public bool ShowResultString => ShowResults && !CurrentSearch.Streamed;

    public override bool ShouldShowMenu => base.ShouldShowMenu && ShowResults;

    public bool IsStreamed => CurrentSearch?.Streamed == true;

    /// <summary>
    /// More can be loaded only for a streamed search whose listing exists and is not yet complete.
    /// </summary>
    public bool CanLoadMore => ShowResults && CurrentSearch?.Streamed == true && InternalListing?.IsCompleted == false;

    public ICommand LoadMoreCommand => new MvxCommand(() =>
    {
      // The next page index is Pages.Count, which assumes pages were loaded contiguously from 0;
      // three loaded pages request page 3. The IsIdle check avoids overlapping downloads.
      if(CanLoadMore && InternalListing.IsIdle)
        InternalListing.DownloadPage(InternalListing.Pages.Count);
    });

    /// <summary>
    /// Export needs all four: service version 1020 or later, the Export feature right, a repository
    /// that is not read-only, and exports not disabled.
    /// </summary>
    public override bool CanExportBriefCase => Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1020AndUp && Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasFeature(FeatureRight.Export) && !Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsReadOnly && !Mvx.IoCProvider.Resolve<IUserSettingsManager>().DisableExports;
    #endregion
  }
}
