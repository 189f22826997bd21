/*
 * Lists the forms kept for offline use and runs actions on them, either on one entry or on the
 * current multi-selection. Prepare stores the navigation parameter, and Initialize then runs
 * OldInit. OldInit builds the OfflineFormListing, hooks its Refreshed event, starts a refresh, and
 * makes the offline form manager's add and remove events refresh the list. Each refresh raises
 * change notifications for the state-derived properties and rebuilds OfflineFormGroupedListing
 * from the listing's GroupedRows. The parameterless bulk commands work on a copy of SelectedItems
 * and then clear the selection. Dispose detaches the manager handlers.
 */
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Operation.OfflineOperation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Forms;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Obnevio.Mobile.Core.ViewModel.Listing
{
    public class OfflineFormListingViewModel : BaseListingViewModel<OfflineFormListing, OfflineFormEntity>, IMvxViewModel<OfflineFormListingViewModel.Parameter>
    {
        #region Presentation Properties

        /// <summary>
        /// Copied from the parameter in OldInit; when true, EnsureAuthenticated asks for device
        /// authentication even if the offline manager already reports Authenticated.
        /// </summary>
        private bool IsFromSearchResult;

        public string Title
        {
            get { return Strings.UI_OFFLINE_FORMS; }
        }

        /// <summary>
        /// Nothing here raises change notification for this when IsEmpty or IsLoading changes;
        /// OnListingRefreshed raises it explicitly together with them.
        /// </summary>
        public bool IsEmptyOrLoading
        {
            get { return this.IsEmpty || this.IsLoading; }
        }

        #endregion Presentation Properties

        #region Constructor

        public OfflineFormListingViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
        }

        #endregion Constructor

        #region Initialization

        /// <summary>
        /// Set by Prepare, which MvvmCross calls before Initialize, and read by Initialize; OldInit
        /// reads p.IsFromSearchResult without a null check, so a parameter must have been passed.
        /// </summary>
        private Parameter _parameter;

        public void Prepare(Parameter parameter)
        {
            this._parameter = parameter;
        }


        public override async Task Initialize()
        {
            // The base initialization is awaited first, so OldInit builds the listing only after
            // it has completed.
            await base.Initialize();
            OldInit(this._parameter);
        }


        public void OldInit(Parameter p)
        {
            base.OldInit(p);

            this.InternalListing = new OfflineFormListing();

            // The handler is attached before RefreshListing is called, so the refresh it starts
            // reaches OnListingRefreshed even if it completes synchronously.
            this.InternalListing.Refreshed += OnListingRefreshed;
            this.InternalListing.RefreshListing();

            this.IsFromSearchResult = p.IsFromSearchResult;

            // Both events route to RefreshList, so adding or removing any offline form reloads
            // this listing; Dispose removes these same handlers.
            Mvx.IoCProvider.Resolve<IOfflineFormManager>().OfflineFormAdded += RefreshList;
            Mvx.IoCProvider.Resolve<IOfflineFormManager>().OfflineFormRemoved += RefreshList;
        }

        #endregion Initialization

        #region Suppress Arrows / Safe area

        /// <summary>
        /// The up and down arrows and CanShow are fixed to false for this listing, whatever the
        /// base class computes.
        /// </summary>
        public override bool UpArrow
        {
            get { return false; }
        }

        public override bool DownArrow
        {
            get { return false; }
        }

        public override bool CanShow
        {
            get { return false; }
        }
        #endregion

        #region Methods


        /// <summary>
        /// Runs after every listing refresh. It notifies bindings of each property that depends on
        /// loading or emptiness, updates the menu state, and rebuilds the grouped dictionary.
        /// OnListingUpdated is raised last, so its listeners see the grouping already synced.
        /// </summary>
        private void OnListingRefreshed(object sender, EventArgs e)
        {
            this.RaisePropertyChanged(() => this.Initialized);
            this.RaisePropertyChanged(() => this.IsLoading);
            this.RaisePropertyChanged(() => this.IsEmpty);
            this.RaisePropertyChanged(() => this.InitializedAndEmpty);
            this.RaisePropertyChanged(() => this.IsEmptyOrLoading);
            this.RaisePropertyChanged(() => this.EmptyString);
            this.RaisePropertyChanged(() => this.CanShowSelect);
            NotifyMenuChange();
            SyncGroupedListing();
            this.OnListingUpdated(EventArgs.Empty);
        }

        public override string EmptyString
        {
            get { return Strings.UI_EMPTY_OFFLINE_FORMS; }
        }

        /// <summary>
        /// While the selection menu is shown (ShouldShowMenu), a tap only toggles the entry's
        /// selection. Otherwise a non-expired entry opens its form offline, and a tap on an expired
        /// entry does nothing. A null BusinessProcess.Id becomes 0 through GetValueOrDefault, but
        /// BusinessProcess itself is dereferenced unchecked.
        /// </summary>
        public override void EntryClick(OfflineFormEntity entry)
        {
            if (this.ShouldShowMenu)
            {
                this.ToggleItem(entry);
                this.OnListingUpdated(EventArgs.Empty);
                return;
            }
            else
            {
                if (!entry.Expired)
                {
                    // Back runs before the navigation call, so leaving this listing is requested
                    // first.
                    Back();
                    NavigatePublic<FormViewModel, FormViewModelParameter>(new FormViewModelParameter()
                    {
                        BusinessProcessId = entry.BusinessProcess.Id.GetValueOrDefault(),
                        Title = entry.DisplayName,
                        IsOffline = true,
                        OfflineFormId = entry.Id
                    });
                }
            }
        }

        /// <summary>
        /// In selection mode a long press toggles selection just as a tap does. Otherwise it shows
        /// a context menu built from AvailableMenuItemsFor for this one entry.
        /// </summary>
        public override void EntryLongClick(OfflineFormEntity entry)
        {
            if (this.ShouldShowMenu)
            {
                this.ToggleItem(entry);
                this.OnListingUpdated(EventArgs.Empty);
                return;
            }
            else
            {
                Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog<ListPickerDialogResult<MenuListPickerDialogItem>>(new MenuListPickerDialogViewModel()
                {
                    Title = this.ContextMenuTitle,
                    Items = AvailableMenuItemsFor(entry),
                    CancelText = this.CancelText
                }, (result) =>
                {
                    // A null result or a canceled dialog runs nothing; otherwise the chosen item's
                    // own command is executed.
                    if (result != null && !result.IsCanceled)
                    {
                        result.SelectedItem.ItemCommand.Execute(null);
                    }
                });
            }
        }
        #endregion

        #region grouping

        /// <summary>
        /// Mirrors InternalListing.GroupedRows, but keyed by header objects whose Title matches the
        /// listing's group title string.
        /// </summary>
        public Dictionary<BaseGroupedListingHeader, List<OfflineFormEntity>> OfflineFormGroupedListing { get; set; }


        /// <summary>
        /// Reconciles the dictionary in place, so header objects already in it are kept rather than
        /// recreated. Example: GroupedRows keys are "B","A" and the dictionary holds headers
        /// "A","C". "C" is removed, "A" gets its new row list, a header for "B" is added, and the
        /// result is re-added in the order "B","A".
        /// </summary>
        private void SyncGroupedListing()
        {
            if (OfflineFormGroupedListing == null)
            {
                OfflineFormGroupedListing = new Dictionary<BaseGroupedListingHeader, List<OfflineFormEntity>>();
            }
            // An empty GroupedRows empties the dictionary, and the notification below still fires.
            if (this.InternalListing.GroupedRows.Count == 0)
            {
                OfflineFormGroupedListing.Clear();
            }
            else
            {
                // remove any headers not found
                foreach (var key in OfflineFormGroupedListing.Keys.ToList())
                {
                    // The keys were copied with ToList, so removing or reassigning entries during
                    // this loop doesn't invalidate the enumeration.
                    if (!this.InternalListing.GroupedRows.ContainsKey(key.Title))
                    {
                        OfflineFormGroupedListing.Remove(key);
                    }
                    else
                    {
                        OfflineFormGroupedListing[key] = this.InternalListing.GroupedRows[key.Title];
                    }
                }
                // Adds a new header for each listing title that no existing header carries.
                foreach (var key in this.InternalListing.GroupedRows.Keys.Where(s => OfflineFormGroupedListing.Keys.All(k => k.Title != s)))
                {
                    OfflineFormGroupedListing.Add(new BaseGroupedListingHeader() { Title = key }, this.InternalListing.GroupedRows[key]);
                }
                var orderedTitles = this.InternalListing.GroupedRows.Keys.ToList();
                // By this point every key's title exists in GroupedRows, so IndexOf never returns
                // -1. OrderBy is stable, so the dictionary is cleared and refilled in the
                // listing's group order.
                var orderedGroups = OfflineFormGroupedListing.OrderBy(p => orderedTitles.IndexOf(p.Key.Title)).ToList();
                OfflineFormGroupedListing.Clear();
                foreach (var pair in orderedGroups)
                {
                    OfflineFormGroupedListing.Add(pair.Key, pair.Value);
                }
            }

            // Raised on both paths, including when the dictionary was only cleared.
            this.RaisePropertyChanged(() => OfflineFormGroupedListing);
        }

        #endregion grouping

        #region Menu / Toolbars - SearchResults

        public override bool ShouldShowCheckbox
        {
            get { return true; }
        }

        /// <summary>
        /// CanRemoveOffline depends on SelectedCount, so it is re-notified whenever the base menu
        /// state changes.
        /// </summary>
        public override void NotifyMenuChange()
        {
            base.NotifyMenuChange();
            this.RaisePropertyChanged(() => this.CanRemoveOffline);
        }

        /// <summary>
        /// The bulk menu offers Remove when at least one entry is selected. It offers Update
        /// Related Tables when CanUpdateRelatedTables holds. Upload and view submissions are not
        /// added here.
        /// </summary>
        public override List<MenuListPickerDialogItem> AvailableMenuItems()
        {
            List<MenuListPickerDialogItem> items = new List<MenuListPickerDialogItem>();

            if (CanRemoveOffline)
            {
                items.Add(new MenuListPickerDialogItem() { ItemCommand = RemoveOfflineCommand, ItemText = RemoveOfflineText });
            }

            if (CanUpdateRelatedTables)
            {
                items.Add(new MenuListPickerDialogItem() { ItemCommand = UpdateRelatedTablesCommand, ItemText = UpdateRelatedTablesText });
            }
            return items;
        }

        public override bool HaveMoreActions
        {
            get { return true; }
        }

        /// <summary>
        /// Wraps the single entry in an array so the per-entry commands reuse the bulk overloads.
        /// Unlike the parameterless bulk methods, these commands don't call ClearAll.
        /// </summary>
        public override List<MenuListPickerDialogItem> AvailableMenuItemsFor(OfflineFormEntity entry)
        {
            List<MenuListPickerDialogItem> items = new List<MenuListPickerDialogItem>();
            OfflineFormEntity[] inputEntries = { entry };

            if (CanRemoveOfflineFor(entry))
            {
                items.Add(new MenuListPickerDialogItem() { ItemCommand = new MvxCommand(() => RemoveOffline(inputEntries)), ItemText = RemoveOfflineText });
            }

            if (CanUpdateRelatedTablesFor(entry))
            {
                items.Add(new MenuListPickerDialogItem() { ItemCommand = new MvxCommand(() => UpdateRelatedTables(inputEntries)), ItemText = UpdateRelatedTablesText });
            }
            return items;
        }

        /// <summary>
        /// Always true, so every entry offers a context menu, even if AvailableMenuItemsFor returns
        /// no items for it.
        /// </summary>
        public override bool HaveMoreActionsFor(OfflineFormEntity entry)
        {
            return true;
        }

        #region Submit

        public bool CanUploadSubmissions
        {
            get
            {
                // True if at least one selected entry qualifies; an empty selection gives false.
                return this.SelectedItems.Any(CanUploadSubmissionsFor);
            }
        }

        public bool CanUploadSubmissionsFor(OfflineFormEntity entry)
        {
            // A null settings object or server URL makes the ?. chain null, and "== true" turns
            // that into false. URLs match case-insensitively under the current culture. The entry
            // must also have instances and must not be expired. At least one instance must be in
            // default or error status.
            var isFirstFormServer = Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings?.ServerUrl?.Equals(entry.FormsServerUrl, StringComparison.CurrentCultureIgnoreCase) == true;
            if (isFirstFormServer && entry.InstanceCount > 0 && !entry.Expired)
            {
                return entry.Instances.Any(instance => instance.IsDefaultStatus || instance.IsErrorStatus);
            }

            return false;
        }

        public string UploadSubmissionsText
        {
            get
            {
                // Windows tablets get the shorter label; every other platform and device gets the
                // longer one.
                if (BaseApp.Platform == PlatformType.Windows && BaseApp.Device == DeviceType.Tablet)
                {
                    return Strings.UI_SUBMIT;
                }

                return Strings.UI_UPLOAD_SUBMISSIONS;
            }
        }

        public ICommand UploadSubmissionsCommand
        {
            get
            {
                // Each read returns a new command object bound to the parameterless overload.
                return new MvxCommand(UploadSubmissions);
            }
        }

        public void UploadSubmissions()
        {
            // The selection is copied before ClearAll runs, and it is cleared whether or not
            // anything was submittable.
            UploadSubmissions(this.SelectedItems.ToArray());
            ClearAll();
        }

        /// <summary>
        /// Applies the same eligibility check per entry and collects only instances in default or
        /// error status. Entries that fail the check are skipped. Submit is still called when the
        /// collected list is empty.
        /// </summary>
        public void UploadSubmissions(OfflineFormEntity[] entries)
        {
            List<FormInstanceEntity> submittableInstances = new List<FormInstanceEntity>();
            foreach (var entry in entries)
            {
                if (CanUploadSubmissionsFor(entry))
                {
                    submittableInstances.AddRange(entry.Instances.Where(instance => instance.IsDefaultStatus || instance.IsErrorStatus));
                }
            }
            Mvx.IoCProvider.Resolve<IOfflineFormManager>().Submit(submittableInstances);
        }

        #endregion Submit

        #region ViewSubmissions

        public bool CanViewSubmissions
        {
            get
            {
                // Requires exactly one selected entry, because viewing submissions opens a single
                // form's instance listing.
                return this.SelectedCount == 1;
            }
        }
        public bool CanViewSubmissionsFor(OfflineFormEntity entry)
        {
            return true;
        }

        public string ViewSubmissionsText
        {
            get
            {
                if (BaseApp.Platform == PlatformType.Windows && BaseApp.Device == DeviceType.Tablet)
                {
                    return Strings.UI_SUBMISSIONS;
                }

                return Strings.UI_VIEW_SUBMISSIONS;
            }
        }

        public ICommand ViewSubmissionsCommand
        {
            get
            {
                return new MvxCommand(ViewSubmissions);
            }
        }

        public void ViewSubmissions()
        {
            // With zero or several entries selected nothing opens, but the selection is still
            // cleared.
            if (this.SelectedItems.Count == 1)
            {
                ViewSubmissions(this.SelectedItems[0]);
            }
            ClearAll();
        }

        /// <summary>
        /// A null entry is ignored. Otherwise this view model's highlight ids and StackType are
        /// carried into the instance listing.
        /// </summary>
        public void ViewSubmissions(OfflineFormEntity entry)
        {
            if (entry != null)
            {
                NavigatePublic<OfflineFormInstanceListingViewModel, OfflineFormInstanceListingViewModel.Parameter>(new OfflineFormInstanceListingViewModel.Parameter()
                {
                    OfflineFormId = entry.Id,
                    HighlightedChildId = HighlightedChildId,
                    HighlightedGroupId = HighlightedGroupId,
                    StackType = StackType,
                });
            }
        }
        #endregion ViewSubmissions

        #region Remove offline

        public bool CanRemoveOffline
        {
            get
            {
                // Any non-empty selection allows removal; CanRemoveOfflineFor accepts every entry.
                return this.SelectedCount >= 1;
            }
        }

        public bool CanRemoveOfflineFor(OfflineFormEntity entry)
        {
            return true;
        }

        public string RemoveOfflineText
        {
            get
            {
                if (BaseApp.Platform == PlatformType.Windows && BaseApp.Device == DeviceType.Tablet)
                {
                    return Strings.UI_DELETE;
                }

                return Strings.UI_REMOVE_FROM_OFFLINE;
            }
        }

        public ICommand RemoveOfflineCommand
        {
            get
            {
                return new MvxCommand(RemoveOffline);
            }
        }

        public void RemoveOffline()
        {
            // ClearAll runs right away, before the confirmation dialog closes. The entries were
            // copied into the array first, so clearing the selection doesn't change what gets
            // removed.
            RemoveOffline(this.SelectedItems.ToArray());
            ClearAll();
        }

        /// <summary>
        /// Removal happens only after the user confirms. Each entry is then removed from the
        /// manager by Id, and Refresh reloads the listing once after the loop.
        /// </summary>
        public void RemoveOffline(OfflineFormEntity[] entries)
        {
            this.DialogViewPresenter.ShowDialog<MessageDialogResult>(new MessageDialogViewModel()
            {
                Title = Strings.UI_CONFIRM,
                Message = Strings.MSG_OFFLINE_FORM_REMOVE_CONFIRMATION
            }, (result) =>
            {
                if (!result.IsCanceled)
                {
                    foreach (var entry in entries)
                    {
                        Mvx.IoCProvider.Resolve<IOfflineFormManager>().RemoveOfflineFromStartProcess(entry.Id);
                    }
                    this.Refresh();
                }
            });
        }
        #endregion RemoveOffline

        #region UpdateRelatedTables

        public bool CanUpdateRelatedTables
        {
            get
            {
                // Needs a forms login, a non-empty selection, and at least one selected entry that
                // passes the per-entry check.
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormLoggedIn &&
                            this.SelectedCount > 0 &&
                            this.SelectedItems.Any(CanUpdateRelatedTablesFor);
            }
        }

        public bool CanUpdateRelatedTablesFor(OfflineFormEntity entry)
        {
            // The entry must belong to the first form server under the same null-safe,
            // case-insensitive match used for uploads. Its FormId must be positive, and the lookup
            // manager must report lookup rules for that server and form.
            var isFirstFormServer = Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings?.ServerUrl?.Equals(entry.FormsServerUrl, StringComparison.CurrentCultureIgnoreCase) == true;
            return isFirstFormServer && entry.FormId > 0 && Mvx.IoCProvider.Resolve<IOfflineLookupManager>().HasLookupRules(entry.FormsServerUrl, entry.FormId);
        }

        public string UpdateRelatedTablesText
        {
            get
            {
                return Strings.UI_UPDATE_RELATED_TABLES;
            }
        }

        public ICommand UpdateRelatedTablesCommand
        {
            get
            {
                return new MvxCommand(UpdateRelatedTables);
            }
        }

        public void UpdateRelatedTables()
        {
            UpdateRelatedTables(this.SelectedItems.ToArray());
            ClearAll();
        }

        /// <summary>
        /// Collects the FormId of each entry on the first form server with a positive FormId.
        /// Unlike CanUpdateRelatedTablesFor, it doesn't check HasLookupRules. The ids go to the
        /// lookup table operation in a single call, with null as the second argument.
        /// </summary>
        public void UpdateRelatedTables(OfflineFormEntity[] entries)
        {
            List<int> formIds = new List<int>();
            foreach (var entry in entries)
            {
                var isFirstFormServer = Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings?.ServerUrl?.Equals(entry.FormsServerUrl, StringComparison.CurrentCultureIgnoreCase) == true;
                if (isFirstFormServer && entry.FormId > 0)
                {
                    formIds.Add(entry.FormId);
                }
            }

            OfflineUpdateFormLookupTableOperation.UpdateFormLookupTable(formIds.ToArray(), null);
        }

        #endregion UpdateRelatedTables

        #region Offline Authentication

        public void EnsureAuthenticated()
        {

            // Authentication is needed only when the user isn't logged in and the local repository
            // uses a passcode. Inside that, it runs if the offline manager isn't yet authenticated
            // or the view came from a search result. Success marks the offline manager
            // Authenticated. The passcode dialog is the fallback callback. An error shows the
            // error and then goes Back, and the last callback goes Back.
            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedIn && Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UsePasscode)
            {
                if (!Mvx.IoCProvider.Resolve<IOfflineManager>().Authenticated || IsFromSearchResult)
                {
                    Mvx.IoCProvider.Resolve<ISecurityUtil>().DeviceAuthentication(Strings.UI_ACCESS_OFFLINE_DOCUMENTS, () =>
                    {
                        Mvx.IoCProvider.Resolve<IOfflineManager>().Authenticated = true;
                    },
                    RunPasscodeAuthentication,
                    (Error error) =>
                    {
                        ShowError(error, (ignore) =>
                        {
                            this.Back();
                        });
                    }, () => this.Back());
                }
            }
        }
        /// <summary>
        /// Success marks the offline manager Authenticated; canceling the passcode dialog leaves
        /// the view through Back.
        /// </summary>
        private void RunPasscodeAuthentication()
        {
            this.DialogViewPresenter.ShowDialog<PasscodeDialogResult>(new PasscodeDialogViewModel(PasscodeDialogStyle.Authentication), (result) =>
            {
                if (!result.IsCanceled)
                {
                    Mvx.IoCProvider.Resolve<IOfflineManager>().Authenticated = true;
                }
                else
                {
                    this.Back();
                }
            });
        }

        #endregion Offline Authentication

        public override void Dispose()
        {
            // Method-group delegates for the same instance method compare equal, so these removals
            // detach the handlers OldInit added.
            Mvx.IoCProvider.Resolve<IOfflineFormManager>().OfflineFormAdded -= RefreshList;
            Mvx.IoCProvider.Resolve<IOfflineFormManager>().OfflineFormRemoved -= RefreshList;
            base.Dispose();
        }

        /// <summary>
        /// Adapts the manager's event signature to Refresh; the added or removed entry itself is
        /// ignored.
        /// </summary>
        private void RefreshList(object sender, OfflineFormEntity e)
        {
            Refresh();
        }

        #endregion Methods

        #region Inner Class - Parameter

        /// <summary>
        /// A parameter class for <see cref="OfflineFormListingViewModel"/>
        /// </summary>
        public class Parameter : ContentViewModelParameter
        {

            /// <summary>
            /// Is this from a saved search result?
            /// </summary>
            public bool IsFromSearchResult { get; set; }
        }

        #endregion Inner Class - Parameter
    }
}
