/*
 * Provides the view-model layer for list screens built on MvvmCross. It defines group headers
 * whose expanded state raises change notifications, and a generic listing view model that wraps a
 * BaseListing and exposes its rows, counts and sort indicators to bindings. It also defines the
 * event-argument and navigation parameter types that go with it. Row access and counts read
 * through InternalListing, which subclasses assign; until it is set and initialized, rows come
 * back as default and TotalRows as zero. Selection is kept in one list shared by toggle, add,
 * remove and clear, but only ToggleItem and ClearAll raise the notifications that refresh the menu
 * bindings. Each command property builds a new command on every read, routed to virtual hooks that
 * subclasses override.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Core.ViewModel.Listing.Entry;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace Obnevio.Mobile.Core.ViewModel
{
    /// <summary>
    /// Header for one group of rows; Expanded starts true and raises a change notification on every
    /// set, even when the value is unchanged.
    /// </summary>
    public class BaseGroupedListingHeader : MvvmCross.ViewModels.MvxViewModel, IExpandable
    {
        private bool _expanded;
        public bool Expanded
        {
            get
            {
                return _expanded;
            }
            set { _expanded = value; RaisePropertyChanged(() => Expanded); }
        }
        public string Title { get; set; } = "";
        public BaseGroupedListingHeader()
        {
            Expanded = true;
        }
    }
    /// <summary>
    /// Sort-arrow and visibility flags for a group header; these are plain auto-properties, so
    /// changing them after binding raises no notification, unlike Expanded.
    /// </summary>
    public class AdvGroupedListingHeader : BaseGroupedListingHeader
    {
        public bool UpArrow { get; set; }
        public bool DownArrow { get; set; }
        public bool CanShow { get; set; } = true;

        public bool ShowHeader { get; set; }
        public string SortString { get; set; }

        public AdvGroupedListingHeader()
        {
            Expanded = true;
        }

    }
    public class UpdateEntryHighlightEventArgs : EventArgs
    {
        public UpdateEntryHighlightEventArgs()
        {

        }

    }
    /// <summary>
    /// Generic base for listing screens: TListing supplies rows of type TRow, and this class maps
    /// its state, selection and sort display onto bindable properties and commands.
    /// </summary>
    public abstract class BaseListingViewModel<TListing, TRow> : HomeViewModel
        where TListing : BaseListing<TRow>
        where TRow : UpdatableObject
    {
        /// <summary>
        /// Source of rows, counts, initialization state and sort type; this class never assigns it,
        /// so a subclass has to before rows appear.
        /// </summary>
        protected TListing InternalListing;
        public event EventHandler<ScollListToPositionEventArgs> ScrollListToPosition;
        public event EventHandler ListingUpdated;
        /// <summary>
        /// Pairs each header with an observable row collection, so bound lists can follow inserts
        /// and removals inside a group.
        /// </summary>
        public ObservableCollection<Tuple<AdvGroupedListingHeader, ObservableCollection<TRow>>> ObservableGroupedListing { get; set; } = new ObservableCollection<Tuple<AdvGroupedListingHeader, ObservableCollection<TRow>>>();
        /// <summary>
        /// Header-to-rows map that uses plain lists, which send no change notifications.
        /// </summary>
        public Dictionary<AdvGroupedListingHeader, List<TRow>> GroupedListing { get; set; } = new Dictionary<AdvGroupedListingHeader, List<TRow>>();
        /// <summary>
        /// Selected rows; adds, removes, clears and membership checks lock on the list itself.
        /// </summary>
        protected readonly List<TRow> SelectedItems = new List<TRow>();
        public BaseListingViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
        }

        public string RefreshText
        {
            get
            {
                return Strings.UI_REFRESH;
            }
        }

        public string SyncText
        {
            get
            {
                return Strings.UI_SYNC;
            }
        }
        public virtual ICommand RefreshCommand
        {
            get
            {
                return new MvxCommand(Refresh);
            }
        }
        /// <summary>
        /// Starts a refresh without waiting and does nothing while no listing is assigned;
        /// RefreshAsTask is the awaitable form.
        /// </summary>
        protected virtual void Refresh()
        {
            InternalListing?.RefreshListing();
        }

        /// <summary>
        /// Awaitable counterpart of Refresh for callers that must continue only after the reload
        /// finishes; returns at once when there is no listing.
        /// </summary>
        protected virtual async Task RefreshAsTask()
        {
            if (InternalListing == null)
            {
                return;
            }

            await InternalListing.RefreshListingTask();
        }


        public virtual bool Initialized
        {
            get
            {
                return InternalListing != null &&
                    InternalListing.Initialized;
            }
        }

        public virtual bool IsLoading
        {
            get
            {
                // Plain negation of Initialized, so it stays true while InternalListing is null.
                return !Initialized;
            }
        }
        public virtual bool IsEmpty
        {
            get
            {
                // TotalRows is 0 before a listing exists, so this is also true before loading;
                // InitializedAndEmpty excludes that case.
                return this.TotalRows == 0;
            }
        }

        public bool InitializedAndEmpty
        {
            get
            {
                return this.Initialized && this.IsEmpty;
            }
        }

        public int TotalRows
        {
            get
            {
                if (this.InternalListing == null)
                {
                    return 0;
                }
                else
                {
                    return this.InternalListing.TotalRows;
                }
            }
        }


        public virtual string EmptyString
        {
            get
            {
                return String.Empty;
            }
        }
        /// <summary>
        /// Looks up the row through the indexer, so before initialization the TRow overload
        /// receives default(TRow) and has to handle it.
        /// </summary>
        public virtual void EntryClick(int pos)
        {
            this.EntryClick(this[pos]);
        }
        public ICommand ChangeDirectionCommand
        {
            get
            {
                return new MvxCommand(ChangeDirection);
            }
        }
        public virtual void ChangeDirection() { }
        public virtual void ChangeSortType(int index) { }
        public virtual void EntryClick(TRow entry) {}
        public virtual void EntryLongClick(int pos)
        {
            this.EntryLongClick(this[pos]);
        }
        public virtual void EntryLongClick(TRow entry) {}
        public ICommand NewFormCommand
        {
            get
            {
                // Opens the form listing inside the Forms navigation stack.
                return new MvxCommand(() =>
                {
                    this.NavigatePublic<FormListingViewModel, FormListingViewModelParameter>(
                        new FormListingViewModelParameter()
                        {
                            StackType = ViewModelStackType.Forms
                        });

                });
            }
        }

        public ICommand EntryClickCommand
        {
            get
            {
                return new MvxCommand<TRow>(EntryClick);
            }
        }
        public ICommand EntryLongClickCommand
        {
            get
            {
                return new MvxCommand<TRow>(EntryLongClick);
            }
        }

        public virtual bool UpArrow
        {
            get
            {
                // With flag values, (x & DateDes) == DateDes holds only when every DateDes bit is
                // set. DownArrow needs none of those bits and excludes the relevance sort, so for
                // that sort both arrows are false.
                return (this.InternalListing.CurrentSortType & SortType.DateDes) == SortType.DateDes;
            }
        }
        public virtual bool DownArrow
        {
            get
            {
                return (this.InternalListing.CurrentSortType & SortType.DateDes) == 0 &&
                    this.InternalListing.CurrentSortType != SortType.RelevanceRanking_Desc_HitCount_Desc_Repo;
            }
        }
        public virtual bool CanShow
        {
            get
            {
                // Resolves the settings manager from the IoC container on every read instead of
                // caching it.
                return MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1030AndUp;
            }
        }

        public ICommand ShowSortOptionsCommand
        {
            get
            {
                return new MvxCommand(ShowSortOptions);
            }
        }

        public virtual void ShowSortOptions()
        {

        }
        private string _sortText;

        public virtual string SortText
        {
            get
            {
                return _sortText;
            }
            // The arrow properties read the listing's sort type, not this field, so this setter is
            // where views are told to re-read them along with the formatted text.
            set
            {
                _sortText = value;
                RaisePropertyChanged(() => SortText);
                RaisePropertyChanged(() => SortFullText);
                RaisePropertyChanged(() => UpArrow);
                RaisePropertyChanged(() => DownArrow);
            }
        }

        public string SortFullText
        {
            get
            {
                // Inserts SortText into the localized "sorted by" pattern; a null SortText formats
                // as an empty string.
                return string.Format(Strings.UI_SORTED_BY_FORMATTER, SortText);
            }
        }

        protected virtual void OnScrollListToPosition(ScollListToPositionEventArgs e)
        {
            // Copies the delegate to a local first, so a handler removed on another thread between
            // the check and the call cannot cause a null invoke.
            EventHandler<ScollListToPositionEventArgs> handler = this.ScrollListToPosition;
            handler?.Invoke(this, e);
        }

        protected virtual void OnListingUpdated(EventArgs e)
        {
            EventHandler handler = this.ListingUpdated;
            handler?.Invoke(this, e);
        }
        /// <summary>
        /// Ignored until the listing exists and has loaded; otherwise both positions go straight to
        /// the listing.
        /// </summary>
        public virtual void RefreshPositionRange(int pos1, int pos2)
        {
            if (this.InternalListing == null || !this.InternalListing.Initialized)
            {
                return;
            }
            this.InternalListing.RefreshPositionRange(pos1, pos2);
        }
        /// <summary>
        /// Read-only in practice: the setter discards values, and before initialization the getter
        /// returns default(TRow) instead of touching the listing.
        /// </summary>
        public virtual TRow this[int key]
        {
            get
            {
                if (!this.Initialized)
                {
                    return default(TRow);
                }
                return this.InternalListing[key];
            }
            set
            {

            }
        }

        public string UnselectAllEntriesText
        {
            get
            {
                return Strings.UI_CLEAR;
            }
        }

        public string SelectText
        {
            get
            {
                return Strings.UI_SELECT;
            }
        }

        public virtual bool ShouldShowCheckbox
        {
            get
            {
                return false;
            }
        }
        public virtual bool ShouldShowMenu
        {
            get
            {
                // The base ShouldShowCheckbox is false, so the menu shows only in subclasses that
                // enable checkboxes and have at least one selected row.
                return ShouldShowCheckbox &&
                    this.SelectedItems.Count > 0;
            }
        }
        public ICommand ToggleItemCommand
        {
            get
            {
                return new MvxCommand<TRow>(ToggleItem);
            }
        }
        public virtual int SelectedCount
        {
            get { return SelectedItems.Count; }
        }

        public virtual string SelectionCountText
        {
            get
            {
                // For example, three selected rows give "3 " followed by the localized selected
                // label.
                return SelectedItems.Count.ToString() + " " + Strings.UI_SELECTED;
            }
        }

        public virtual bool IsEntrySelected(TRow mi)
        {
            lock (SelectedItems)
            {
                return SelectedItems.Contains(mi);
            }
        }

        /// <summary>
        /// Flips membership under the lock, then notifies outside it so bindings re-read the count
        /// and menu state after the change.
        /// </summary>
        protected virtual void ToggleItem(TRow mi)
        {
            lock (SelectedItems)
            {
                if (SelectedItems.Contains(mi))
                {
                    SelectedItems.Remove(mi);
                }
                else
                {
                    SelectedItems.Add(mi);
                }
            }
            this.NotifyMenuChange();
        }
        /// <summary>
        /// Null and already-selected entries are ignored; unlike ToggleItem this raises no
        /// notifications, so the caller must call NotifyMenuChange if the UI should update.
        /// </summary>
        public virtual void AddEntry(TRow entry)
        {
            if (entry == null)
            {
                return;
            }
            lock (SelectedItems)
            {
                if (!SelectedItems.Contains(entry))
                {
                    SelectedItems.Add(entry);
                }
            }
        }

        /// <summary>
        /// Null and unselected entries are ignored; like AddEntry it leaves notification to the
        /// caller.
        /// </summary>
        public virtual void RemoveEntry(TRow entry)
        {
            if (entry == null)
            {
                return;
            }
            lock (SelectedItems)
            {
                if (SelectedItems.Contains(entry))
                {
                    SelectedItems.Remove(entry);
                }
            }
        }

        public ICommand UnselectAllEntriesCommand
        {
            get
            {
                return new MvxCommand(ClearAll);
            }
        }

        /// <summary>
        /// Empties the selection, refreshes the menu bindings and raises ListingUpdated with
        /// ClearSelectionEventArgs, so listeners can tell a selection reset apart from other
        /// updates.
        /// </summary>
        public virtual void ClearAll()
        {
            lock (SelectedItems)
            {
                SelectedItems.Clear();
            }
            this.NotifyMenuChange();
            this.OnListingUpdated(new ClearSelectionEventArgs());
        }

        /// <summary>
        /// Re-raises every property that depends on the selection or the checkbox mode, including
        /// HaveMoreActions, which subclasses can override.
        /// </summary>
        public virtual void NotifyMenuChange()
        {
            this.RaisePropertyChanged(() => ShouldShowCheckbox);
            this.RaisePropertyChanged(() => ShouldShowMenu);
            this.RaisePropertyChanged(() => SelectionCountText);

            this.RaisePropertyChanged(() => HaveMoreActions);
        }
        public ICommand MoreMenuCommand
        {
            get
            {
                return new MvxCommand(MoreMenu);
            }
        }

        public string ContextMenuTitle
        {
            get
            {
                return Strings.UI_DOC_MORE_OPTIONS;
            }
        }
        public string CancelText
        {
            get
            {
                return Strings.UI_CLOSE;
            }
        }
        public virtual void MoreMenu()
        {
            // No dialog opens without a selection.
            if (SelectedCount == 0)
            {
                return;
            }

            IDialogViewPresenter dialogViewPresenter = MvvmCross.Mvx.IoCProvider.Resolve<IDialogViewPresenter>();
            dialogViewPresenter.ShowDialog<ListPickerDialogResult<MenuListPickerDialogItem>>(
                new MenuListPickerDialogViewModel
                {
                    Title = ContextMenuTitle,
                    Items = AvailableMenuItems(),
                    CancelText = CancelText
                },
                (ListPickerDialogResult<MenuListPickerDialogItem> result) =>
                {
                    // A null or canceled result does nothing; otherwise the chosen item's command
                    // runs with a null parameter.
                    if (result != null && !result.IsCanceled)
                    {
                        result.SelectedItem.ItemCommand.Execute(null);
                    }
                });
        }
        public virtual bool CanShowSelect
        {
            get
            {
                return ShouldShowCheckbox && TotalRows > 0;
            }
        }
        /// <summary>
        /// Base listings offer no bulk actions; subclasses return the items the dialog shows for
        /// the current selection.
        /// </summary>
        public virtual List<MenuListPickerDialogItem> AvailableMenuItems()
        {
            return new List<MenuListPickerDialogItem>();
        }

        public virtual bool HaveMoreActions
        {
            get
            {
                return false;
            }
        }


        /// <summary>
        /// Per-row counterpart of AvailableMenuItems; the base offers no actions for any row.
        /// </summary>
        public virtual List<MenuListPickerDialogItem> AvailableMenuItemsFor(TRow entry)
        {
            return new List<MenuListPickerDialogItem>();
        }
        public virtual bool HaveMoreActionsFor(TRow entry)
        {
            return false;
        }

    }

    /// <summary>
    /// Adds per-row entry view models. Its EntryClickCommand and EntryLongClickCommand redeclare
    /// the base properties without override, so they hide them and take TEntryViewModel instead of
    /// TRow.
    /// </summary>
    public abstract class BaseListingViewModel<TEntryViewModel,TListing,TRow> : BaseListingViewModel<TListing,TRow> 
        where TEntryViewModel : BaseEntryViewModel 
        where TListing : BaseListing<TRow>
        where TRow : UpdatableObject
    {
        public virtual List<TEntryViewModel> Listing { get; set; }
        public virtual ICommand EntryClickCommand
        {
            get
            {
                return new MvxCommand<TEntryViewModel>(EntryClick);
            }
        }
        public virtual ICommand EntryLongClickCommand
        {
            get
            {
                return new MvxCommand<TEntryViewModel>(EntryLongClick);
            }
        }

        protected virtual void EntryClick(TEntryViewModel entry)
        {
        }
        protected virtual void EntryLongClick(TEntryViewModel entry)
        {
        }
    }

    public class ScollListToPositionEventArgs : EventArgs
    {
        /// <summary>
        /// Row index the view should scroll to when ScrollListToPosition is raised.
        /// </summary>
        public int Position { get; set; }

 
    }
    /// <summary>
    /// Carries no data; its type alone tells ListingUpdated listeners that the selection was
    /// cleared.
    /// </summary>
    public class ClearSelectionEventArgs : EventArgs
    {
        public ClearSelectionEventArgs()
        {

        }
    }


    /// <summary>
    /// Navigation parameter that identifies one entry by its number and a repository id.
    /// </summary>
    public class EntryViewModelParameter : ContentViewModelParameter
    {
        public int EntryID { get; set; }
        public string RepositoryId { get; set; }

    }
    /// <summary>
    /// Navigation parameter for opening a listing, with display flags, a scroll position and picker
    /// mode; the second constructor hands an existing parameter to the base constructor.
    /// </summary>
    public class EntryListingViewModelParameter : ContentViewModelParameter
    {
        public string ListingID { get; set; }
        public bool ShowDocument { get; set; } = false;
        public bool ShowFolder { get; set; } = false;
        public bool IsFromLibrary { get; set; }

        public int ScrollPosition { get; set; }

        public bool IsPickerMode { get; set; }
        public EntryListingViewModelParameter() { }
        public EntryListingViewModelParameter(ContentViewModelParameter parameter) : base(parameter)
        {
        }
    }

}
