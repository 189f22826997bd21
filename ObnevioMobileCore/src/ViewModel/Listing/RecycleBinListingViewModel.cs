/*
 * Drives the recycle bin listing screen. After the view model initializes, it downloads the first
 * page. Each page refresh copies that page's rows into one grouped observable collection, padded
 * with null placeholders to the listing's total row count. Tapping an entry toggles its selection
 * instead of opening it, and the selection decides which actions are offered: purge, restore, or
 * item properties. Purge and restore build operations on the shared listing whose completion
 * callbacks call ClearAll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Operation.EntryManOperation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.RecycleBin;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Obnevio.Mobile.Core.Network.Listing;
using System.Collections.ObjectModel;

namespace Obnevio.Mobile.Core.ViewModel.Listing
{
  public class RecycleBinListingViewModel : EntryListingViewModel<RecycleBinListing>
  {
    #region Implementation of BaseListingViewModel
    
    public override string ID => RecycleBinListing.ListingId;

    public override EntryListingType Type => EntryListingType.RecycleBin;


    public string Title => Strings.UI_RECYCLE_BIN;

    public override string EmptyString => Strings.UI_RECYCLE_BIN_EMPTY_MSG;

    public RecycleBinListingViewModel(IMvxNavigationService navigationService = null) : base(navigationService) { }

    protected override void listing_Refreshed(object sender, EventArgs e)
    {
      base.listing_Refreshed(sender, e);

      // Only refresh events that carry a page number are mirrored into the grouped collection;
      // other event args just run the base handling.
      if( e is ListingRefreshedEventArgs<Model.BusinessLayer.Entry> eventArgs )
        SyncGroupedListing(eventArgs.RefreshedPageNum);
    }

    public void SyncGroupedListing(int number)
    {
      // The whole sync is marshalled to the main thread because it mutates collections that the UI
      // is bound to.
      InvokeOnMainThread(() =>
      {
        // A page number of -1, or one not present in Pages, blanks every entry in GroupedListing
        // and returns without filling any rows.
        if(number == -1 || !InternalListing.Pages.ContainsKey(number))
        {
          foreach(KeyValuePair<AdvGroupedListingHeader, List<Model.BusinessLayer.Entry>> pair in GroupedListing)
          {
            for(int i = 0; i < pair.Value.Count; i++)
              pair.Value[i] = null;
          }

          var currTuple = ObservableGroupedListing.FirstOrDefault();
          if(currTuple == null)
          {
            currTuple = new Tuple<AdvGroupedListingHeader, ObservableCollection<Model.BusinessLayer.Entry>>(new AdvGroupedListingHeader()
            {
              UpArrow = false,
              DownArrow = false,
              ShowHeader = Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1030AndUp,
              CanShow = Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1030AndUp
            },
            new ObservableCollection<Model.BusinessLayer.Entry>());
          }

          return;
        }

        // The first tuple is the single group that holds every row; when none exists yet, a fresh
        // one is built and added further down.
        Tuple<AdvGroupedListingHeader, ObservableCollection<Model.BusinessLayer.Entry>> currGroupedTuple = ObservableGroupedListing.FirstOrDefault();
        if(currGroupedTuple == null)
        {
          currGroupedTuple = new Tuple<AdvGroupedListingHeader, ObservableCollection<Model.BusinessLayer.Entry>>(new AdvGroupedListingHeader()
          {
            UpArrow = false,
            DownArrow = false,
            ShowHeader = Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1030AndUp,
            CanShow = Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1030AndUp
          },
          new ObservableCollection<Model.BusinessLayer.Entry>());
        }

        // Resizes the group to exactly TotalRows. Padding uses nulls; shrinking trims from the
        // end. For example, Count 5 and TotalRows 3 runs the else loop twice and removes the last
        // two slots.
        if(currGroupedTuple.Item2.Count < InternalListing.TotalRows)
        {
          for(int i = currGroupedTuple.Item2.Count; i < InternalListing.TotalRows; i++)
            currGroupedTuple.Item2.Add(null);
        }
        else
        {
          for(int i = currGroupedTuple.Item2.Count - InternalListing.TotalRows; i > 0; i--)
            currGroupedTuple.Item2.RemoveAt(currGroupedTuple.Item2.Count - 1);
        }

        // Pages fill contiguous slots. Page 2 with PageSize 50 writes indices 100 onward. The
        // page's rows must fit below TotalRows, or the indexer throws.
        int startingIndex = number * InternalListing.PageSize;
        foreach(Model.BusinessLayer.Entry entry in InternalListing.Pages[number].Rows)
        {
          currGroupedTuple.Item2[startingIndex] = entry;
          startingIndex++;
        }

        // The Contains check keeps a reused tuple from being added twice to the observable list.
        if(!ObservableGroupedListing.Contains(currGroupedTuple))
          ObservableGroupedListing.Add(currGroupedTuple);

        // GroupedListing stores a ToList snapshot of the group, so it must be rewritten after
        // every sync to stay current.
        if(!GroupedListing.ContainsKey(currGroupedTuple.Item1))
          GroupedListing.Add(currGroupedTuple.Item1, currGroupedTuple.Item2.ToList());
        else
          GroupedListing[currGroupedTuple.Item1] = currGroupedTuple.Item2.ToList();
        RaisePropertyChanged(() => GroupedListing);
      });
    }

    /// <summary>
    /// Turns each recycle bin record into an Entry whose entity ID is derived from the repository
    /// id and the record's entry id. The repository id prefers the GUID and falls back to the name.
    /// </summary>
    private void PageReceived(Network.IWebService<List<RecycleBinDC>> response)
    {
      string repoId = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoGUID ?? Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName;
      if(Mvx.IoCProvider.Resolve<IUserSettingsManager>().UserSID == null)
        _ = Mvx.IoCProvider.Resolve<IUserSettingsManager>().Username;
      var entries = new List<Model.BusinessLayer.Entry>();
      foreach(RecycleBinDC recycleBinDc in response.ResponseData)
      {
        var entity = new EntryEntity
        {
          Id = GetEntityIDForEntry(recycleBinDc.EntryId, repoId),
          EntryID = recycleBinDc.EntryId,
          RepositoryID = repoId
        };
        entries.Add(new Model.BusinessLayer.Entry(entity, null));
      }
    }

    /// <summary>
    /// Builds an int ID by hashing the repository id concatenated with the entry id. For example,
    /// repository "abc" and entry 7 hash the string "abc7". An empty or null repoId falls back to
    /// the user settings.
    /// </summary>
    private int GetEntityIDForEntry(int entryId, string repoId = null)
    {
      if(string.IsNullOrEmpty(repoId))
        repoId = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoGUID ?? Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName;

      return (repoId + entryId.ToString()).GetHashCode();
    }

    public override bool UpArrow => false;

    public override bool DownArrow => false;

    /// <summary>
    /// Base initialization must finish before the first page is requested; the resulting refresh
    /// event then drives SyncGroupedListing.
    /// </summary>
    public override async Task Initialize()
    {
      await base.Initialize();
      OldStart();
    }


    public void OldStart()
    {
      InternalListing.DownloadPage(0);
    }

    public override void Dispose()
    {
      base.Dispose();
    }

    public override void RaiseToolbarPropertyChanged()
    {
    }

    /// <summary>
    /// Purges every selected entry from the shared listing; the operation's completion callback
    /// calls ClearAll.
    /// </summary>
    protected override void Purge()
    {
      PurgeEntriesOperation op = PurgeEntriesOperation.PurgeEntries(SelectedEntries.ToArray(), InternalListing);
      op.CompleteAction = oper =>
      {
        ClearAll();
      };
    }

    /// <summary>
    /// Restore and purge need at least one selected entry; properties need exactly one.
    /// </summary>
    public override bool CanRestore => SelectedEntries.Count() > 0;

    public override bool CanPurge => SelectedEntries.Count() > 0;

    public override bool CanViewRecycledItemProperties => SelectedEntries.Count() == 1;

    /// <summary>
    /// Single-entry variant used from a per-row action; it does not depend on the current
    /// selection.
    /// </summary>
    public override void Purge(Model.BusinessLayer.Entry entry)
    {
      PurgeEntriesOperation op = PurgeEntriesOperation.PurgeEntries(new Model.BusinessLayer.Entry[] { entry }, InternalListing);
      op.CompleteAction = oper =>
      {
        ClearAll();
      };
    }

    /// <summary>
    /// Restores every selected entry; the completion callback calls ClearAll, as purge does.
    /// </summary>
    protected override void Restore()
    {
      RestoreEntriesOperation op = RestoreEntriesOperation.RestoreEntries(SelectedEntries, InternalListing);
      op.CompleteAction = oper =>
      {
        ClearAll();
      };
    }

    public override void Restore(Model.BusinessLayer.Entry entry)
    {
      RestoreEntriesOperation op = RestoreEntriesOperation.RestoreEntries(new List<Model.BusinessLayer.Entry>() { entry }, InternalListing);
      op.CompleteAction = oper =>
      {
        ClearAll();
      };
    }

    public override void ShowRecycledItemProperties(Model.BusinessLayer.Entry entry)
    {
      NavigatePublic<RecycledItemPropertyViewModel, RecycledItemParameter>(
        new RecycledItemParameter
        {
          Name = entry.Entity.Name,
          EntryId = entry.Entity.EntryID,
          OriginalLocation = entry.Entity.OldParentPath,
          Type = entry.Entity.EntryType,
          PageCount = entry.Entity.PageCount,
          DeletedTime = entry.Entity.Deleted,
          CreatedTime = entry.Entity.Created
        });
    }

    /// <summary>
    /// Reads SelectedEntries[0], so at least one entry must be selected;
    /// CanViewRecycledItemProperties gates this to exactly one. ClearAll is called after navigation
    /// is requested.
    /// </summary>
    protected override void ShowRecycledItemProperties()
    {
      Model.BusinessLayer.Entry entry = SelectedEntries[0];
      NavigatePublic<RecycledItemPropertyViewModel, RecycledItemParameter>(
        new RecycledItemParameter
        {
          Name = entry.Entity.Name,
          EntryId = entry.Entity.EntryID,
          OriginalLocation = entry.Entity.OldParentPath,
          Type = entry.Entity.EntryType,
          PageCount = entry.Entity.PageCount,
          DeletedTime = entry.Entity.Deleted,
          CreatedTime = entry.Entity.Created
        });
      ClearAll();
    }

    /// <summary>
    /// Actions are always listed in the order Purge, Restore, RecycledItemProperties, each present
    /// only when its Can* check passes; AllActions builds the same list.
    /// </summary>
    public override List<ContextMenuAction> AvailableMoreActions
    {
      get
      {
        var availableActions = new List<ContextMenuAction>();
        if(CanPurge)
          availableActions.Add(ContextMenuAction.Purge);
        if(CanRestore)
          availableActions.Add(ContextMenuAction.Restore);
        if(CanViewRecycledItemProperties)
          availableActions.Add(ContextMenuAction.RecycledItemProperties);
        return availableActions;
      }
    }

    public override List<ContextMenuAction> AllActions
    {
      get
      {
        var availableActions = new List<ContextMenuAction>();
        if(CanPurge)
          availableActions.Add(ContextMenuAction.Purge);
        if(CanRestore)
          availableActions.Add(ContextMenuAction.Restore);
        if(CanViewRecycledItemProperties)
          availableActions.Add(ContextMenuAction.RecycledItemProperties);
        return availableActions;
      }
    }

    #region Implementation of IGroupedListingViewModel
    /// <summary>
    /// A new command instance is created on every read of the property.
    /// </summary>
    public ICommand GroupEntryClickCommand => new MvxCommand<Model.BusinessLayer.Entry>(EntryClick);
    #endregion

    /// <summary>
    /// Selecting an entry also resets IsLongClick. The menu is always re-evaluated, but the listing
    /// refresh can be skipped when the caller batches several toggles.
    /// </summary>
    public override void ToggleEntrySelection(Model.BusinessLayer.Entry entry, bool doNotRefreshListing = false)
    {
      if(Contains(entry))
        RemoveEntry(entry);
      else
      {
        AddEntry(entry);
        IsLongClick = false;
      }
      NotifyMenuChange();

      //Only refresh if its false
      if (!doNotRefreshListing)
        OnListingUpdated(EventArgs.Empty);
    }

    /// <summary>
    /// In the recycle bin, a tap only toggles selection; entries are not opened.
    /// </summary>
    public override void EntryClick(Model.BusinessLayer.Entry entry)
    {
      ToggleEntrySelection(entry);
    }

    #endregion
  }
}
