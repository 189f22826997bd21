/*
 * Drives a searchable list of forms: it pages form entries from a FormListing, filters them by a
 * debounced search string, an optional favorites flag and, for PA users, a project chosen from
 * resource contexts fetched once at construction. Tapping an entry opens the form, offers to
 * recover a cached draft, or asks before sending a manual process trigger. Long presses and
 * multi-selection expose actions that save forms offline or refresh their lookup tables. Callers
 * must run Prepare before Initialize, because Initialize builds the listing from the stored
 * parameter. A task-progress bar mirrors the shared ITaskManager's detail view model through a
 * PropertyChanged subscription made in the constructor and removed in Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.PAForms;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Operation.OfflineOperation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Forms;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Core.ViewModel.Listing
{
    public class FormListingViewModel : BaseListingViewModel<FormListing, Form>, IMvxViewModel<FormListingViewModelParameter>, IMvxViewModel
    {
        public FormListingViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {

            // Only PA users load resource contexts. The request is asynchronous, so
            // ResourceContexts stays empty and the project filter stays hidden until the callback
            // runs.
            if(Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
            {
                GetResourceContextWS getResourceContextWS = new GetResourceContextWS();
                getResourceContextWS.AddResponseCallback((IWebService<AccountResourceContexts> res) =>
                {
                    if (!res.HasError)
                    {
                        ResourceContexts = res.ResponseData.ResourceContexts;
                    }
                    else
                    {
                        // On error the list is reset to empty, so ProjectNameList has zero entries
                        // and ShouldShowProjectFilter reports false.
                        ResourceContexts = new List<EntityReference>();
                    }
                    // Views read ShouldShowProjectFilter from ResourceContexts. This change is
                    // raised in both branches so the filter appears or hides once the response
                    // arrives.
                    RaisePropertyChanged(() => ShouldShowProjectFilter);


                });
                getResourceContextWS.Send();
            }

            // The listener is attached here, not in Initialize, so the task bar follows the task
            // manager from construction until Dispose.
            InitListener();
        }

        private bool _shouldShowSearchBar;
        private string _searchString = String.Empty;
        /// <summary>
        /// Guards _timer, since the timer callback and the SearchString setter can run on different
        /// threads.
        /// </summary>
        object _timerLock = new object();
        /// <summary>
        /// Debounce timer for typing in the search bar. It is replaced on each change and cleared
        /// when a search runs.
        /// </summary>
        PclTimer _timer;
        /// <summary>
        /// Set by Prepare and read by Initialize, so it is null if Initialize runs without a prior
        /// Prepare.
        /// </summary>
        FormListingViewModelParameter _parameter;
        MvxSubscriptionToken _cachedFormNotificationToken;
        /// <summary>
        /// Remembered so a CachedFormNotificationMessage can refresh that entry's cached-form state
        /// after the user comes back from it.
        /// </summary>
        private Form _lastClickedEntry;

        /// <summary>
        /// Stored on the listing, not in this view model, so it must be set only after
        /// InternalListing exists, as OldInit does.
        /// </summary>
        public bool OnlyFavorite {
            get { return InternalListing.OnlyShowFavorite; }
            set { InternalListing.OnlyShowFavorite = value; }
        }
        public string Title {  get { return OnlyFavorite ? Strings.UI_FAVORITES : Strings.UI_ALL_BP; } }
        public string SearchPlaceHolder { get { return Strings.UI_FORM_SEARCH_PLACEHOLDER; } }
        public string SearchString {
            get { return _searchString; }
            set {
                // Each keystroke raises the change, updates the clear button's visibility and
                // restarts the debounce timer. The search therefore runs from the timer, not here.
                _searchString = value;
                RaisePropertyChanged(() => SearchString);
                RaisePropertyChanged(() => ShouldShowClear);
                 StartTimer();
            }
        }
        
        public bool ShouldShowClear {
            get { return !string.IsNullOrWhiteSpace(SearchString); }
        }
        public bool ShouldShowSearchBar {
            get { return _shouldShowSearchBar; }
            set {
                _shouldShowSearchBar = value;
                RaisePropertyChanged(() => ShouldShowSearchBar);
            }
        }
        /// <summary>
        /// Builds a new command on each read. It only reveals the bar and does not start a search.
        /// </summary>
        public ICommand ShowSearchBarCommand { get { return new MvxCommand(() => { ShouldShowSearchBar = true; }); } }
        /// <summary>
        /// redownloads the listing filtered by the search string
        /// </summary>
        public ICommand StartSearchCommand {
            get {
                return new MvxCommand(() => {
                    // Stops any pending debounce, so a manual search and a timer search don't both
                    // run for the same text.
                    CancelTimer();
                    // Skips the download when the text matches the listing's current filter. For
                    // example, with filter "abc" and SearchString "abc" nothing is fetched, and
                    // clearing an already-empty search makes no request.
                    if (InternalListing != null && InternalListing.Filter != SearchString) {
                        // Always restarts from the first page (offset 0, 20 rows) with the new
                        // filter.
                        InternalListing.RedownloadListing(0, 20, SearchString);
                    }
                });
            }
        }
        /// <summary>
        /// clears search bar text
        /// </summary>
        public ICommand ClearCommand {
            get {
                return new MvxCommand(() => SearchString = string.Empty);
            }
        }
        public ICommand CancelSearchCommand {
            get {
                return new MvxCommand(() => {
                    this.ShouldShowSearchBar = false;
                    // Clearing the text starts a debounce timer, but the search executed next
                    // cancels it first. The reset to an unfiltered list therefore happens at once,
                    // and only if a filter was applied.
                    SearchString = string.Empty;
                    StartSearchCommand.Execute(null);
                });
            }
        }

        /// <summary>
        /// Filled by the PA resource-context request. Both ProjectNameList and the project picker
        /// read it.
        /// </summary>
        public List<EntityReference> ResourceContexts = new List<EntityReference>();
        /// <summary>
        /// Holds the display text of the chosen picker item. It starts at the "All" entry and is
        /// compared against item texts to mark the current selection.
        /// </summary>
        public string SelectedProject { get; set; } = ALL_PROJECT;

        public override string EmptyString {
            get {
                // Checked in priority order: loading text first, then a search message whenever
                // the initialized listing has a non-blank filter, then the plain or favorites
                // empty message, else an empty string.
                if (IsLoading) {
                    return Strings.UI_LOADING;
                }
                else if (InternalListing != null && InternalListing.Initialized && !string.IsNullOrWhiteSpace(InternalListing.Filter)) {
                    return Strings.UI_NO_FORMS_FOUND_SEARCH;
                }
                else if (IsEmpty) {
                    return OnlyFavorite ? Strings.UI_NO_FAVORITES_FOUND : Strings.UI_NO_FORMS_FOUND;
                }
                return String.Empty;
            }
        }

        public List<string> ProjectNameList
        {
            get
            {
                
                // Uses each context's id, while the project picker shows names, so this list is
                // used only to decide whether the filter is shown.
                return ResourceContexts.Select(rc => rc.id).ToList();
            }
        }

        /// <summary>
        /// Shown as the first picker item (id 0). Choosing it sends "no_context" as the listing's
        /// project id.
        /// </summary>
        private const string ALL_PROJECT = "All";
        /// <summary>
        /// Shown as the second picker item (id 1). Choosing it sends an empty project id.
        /// </summary>
        private const string GLOBAL_PROJECT = "_Global";

        public bool ShouldShowProjectFilter
        {
            get
            {
                return ProjectNameList != null && ProjectNameList.Count > 0;
            }
        }

        public override void Dispose()
        {
            // Unsubscribes the messenger token from OldInit, then nulls it so a repeated Dispose
            // does nothing more.
            if (_cachedFormNotificationToken != null)
            {
                Messenger.Unsubscribe<CachedFormNotificationMessage>(_cachedFormNotificationToken);
                _cachedFormNotificationToken = null;
            }
            // Detaches from the shared task manager so it no longer calls back into this instance.
            DisposeListener();
            base.Dispose();
        }

        /// <summary>
        /// The framework calls Prepare before Initialize. The parameter is only stored here,
        /// because the listing is built in Initialize.
        /// </summary>
        public void Prepare(FormListingViewModelParameter parameter)
        {
            _parameter = parameter;
        }

        public async override Task Initialize()
        {
            await base.Initialize();
            // Builds the listing after base initialization, using the parameter stored by Prepare.
            OldInit(_parameter);
        }

        public void OldInit(FormListingViewModelParameter param)
        {
            base.OldInit(param);

            if (InternalListing != null) {
                // Detaches the handler from any earlier listing so a repeated OldInit doesn't
                // leave the old listing raising events into this view model.
                InternalListing.Refreshed -= OnListingRefreshed;
            }
            InternalListing = new FormListing();
            // Must follow the new FormListing, because OnlyFavorite writes straight into the
            // listing.
            OnlyFavorite = param.OnlyFavorite;

            InternalListing.Refreshed += OnListingRefreshed;
            // Loads the first page of 20 with no filter. Completion arrives through
            // OnListingRefreshed.
            InternalListing.RedownloadListing(0, 20, "");

            // The subscription token is kept so Dispose can release it.
            _cachedFormNotificationToken = Messenger.Subscribe<CachedFormNotificationMessage>(CachedFormNotificationMessageReceived);
        }

        private void CachedFormNotificationMessageReceived(CachedFormNotificationMessage msg)
        {
            // Nothing happens until an entry has been clicked at least once.
            if (_lastClickedEntry != null)
            {
                _lastClickedEntry.RefreshCachedOnlineForm();
            }
        }

        /// <summary>
        /// Returns true if the listing is empty or is being loaded.
        /// </summary>
        public bool IsEmptyOrLoading {
            get { return this.IsEmpty || this.IsLoading; }
        }

        public override void EntryClick(int pos)
        {
            // Ignores positions outside the listing's total row count and rows with neither a
            // regular nor a PA entity. For example, with TotalRows 5, positions -1 and 5 are
            // dropped.
            if (pos < 0 || pos >= InternalListing.TotalRows || this[pos] == null || (this[pos].Entity == null && this[pos].PaEntity == null)) {
                return;
            }
            EntryClick(this[pos]);
        }
        public override void EntryLongClick(int pos)
        {
            if (pos < 0 || pos >= InternalListing.TotalRows || this[pos] == null || (this[pos].Entity == null && this[pos].PaEntity == null)) {
                return;
            }

            base.EntryLongClick(pos);
        }

        public override void EntryLongClick(Form entry) {

            List<MenuListPickerDialogItem> availableMenuItems = AvailableMenuItemsFor(entry);
            // With no applicable actions a long press does nothing, in either mode.
            if(availableMenuItems.Count == 0) { return; }

            // In selection mode a long press toggles the entry like a tap. Otherwise a menu dialog
            // opens and runs the chosen item's command.
            if (ShouldShowMenu)
            {
                ToggleItemCommand.Execute(entry);
                OnListingUpdated(EventArgs.Empty);
            } else{
                MenuListPickerDialogViewModel vm = new MenuListPickerDialogViewModel();
                vm.Title = ContextMenuTitle;
                vm.Items = availableMenuItems;
                vm.CancelText = CancelText;
                Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog<ListPickerDialogResult<MenuListPickerDialogItem>>(vm, (result) => {
                    if (result != null && !result.IsCanceled) {
                        result.SelectedItem.ItemCommand.Execute(null);
                    }
                });
            }
        }

        public bool HasStartingForm(Form row)
        {
            // PA forms always count as having a starting form.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
            {
                return true;
            }
            // Only the first process and its first start mode are checked. For example, a first
            // mode of "Form" returns true, any other mode returns false, and an empty or missing
            // list also returns false.
            if(row.Entity.ProcessList?.Count>0)
            {
                if(row.Entity.ProcessList[0].StartModeList?.Count>0)
                {
                    return row.Entity.ProcessList[0].StartModeList[0].Mode == "Form";
                }
            }
            return false;
        }

        public override void EntryClick(Form row)
        {
            if (row == null || (row.Entity == null && row.PaEntity == null)) {
                return;
            }

            // In selection mode a tap toggles selection and never opens the form.
            if (this.ShouldShowMenu) {
                ToggleItemCommand.Execute(row);
                OnListingUpdated(EventArgs.Empty);
                return;
            }

            if (row.HasCachedForm)
            {
                MessageDialogViewModel vm = new MessageDialogViewModel
                {
                    ShowTitle = false,
                    OKText = Strings.UI_RECOVER,
                    CancelText = Strings.UI_DISCARD,
                    Message = Strings.MSG_RECOVER_CACHED_FORM,
                    ShowOK = true,
                    ShowCancel = true
                };
                // OK (recover) reopens the form with the cached parameters, and cancel (discard)
                // opens a fresh one. Either way the cached copy is removed afterwards.
                Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog<MessageDialogResult>(vm, (MessageDialogResult result) => {
                    if (result.IsCanceled)
                    {
                        OpenForm(row);
                    }
                    else
                    {
                        NavigatePublic<FormViewModel, FormViewModelParameter>(row.CachedOnlineForm.param, null);
                    }
                    Mvx.IoCProvider.Resolve<IOnlineCachedFormManager>().RemoveCachedOnlineForms(row.CachedOnlineForm.Id);
                });
            }
            else
            {
                OpenForm(row);
            }

            // Recorded right away, before the dialog callback runs, so later cached-form
            // notifications refresh this row.
            _lastClickedEntry = row;
        }
        
        private void OpenForm(Form row)
        {
            // Forms without a starting form can't be opened directly. They go through the
            // manual-trigger confirmation.
            if (HasStartingForm(row))
            {
                if(Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
                {
                    // PA forms open in PA start mode with the PA process itself. Regular forms
                    // open by business-process id below.
                    NavigatePublic<FormViewModel, FormViewModelParameter>(
                        new FormViewModelParameter
                        {
                            PAProcess = row.PaEntity,
                            Title = row.Title,
                            Type = FormType.PAStart
                        }, null);
                }
                else
                {
                    NavigatePublic<FormViewModel, FormViewModelParameter>(
                    new FormViewModelParameter
                    {
                        BusinessProcessId = row.Entity.Id.GetValueOrDefault(),
                        Title = row.Entity.Name,
                        FriendlyName = row.Entity.FriendlyName
                    },null);
                }
            }
            else
            {
                TriggerManual(row);
            }
        }

        private void TriggerManual(Form form)
        {
            // Asks for confirmation. The OK button is labelled as start, and the form name is
            // inserted into the message.
            DialogViewPresenter.ShowDialog<MessageDialogResult>(new MessageDialogViewModel
            {
                Title = Strings.UI_CONFIRM,
                Message = string.Format(Strings.MSG_FORM_MANUAL_TRIGGER_FORMATTER, form.Entity.Name),
                OKText = Strings.UI_START
            }, (MessageDialogResult dialogResult) =>
            {
                // Sends the trigger only when confirmed and when the form has at least one
                // process. The first process's id is used.
                if (!dialogResult.IsCanceled && form.Entity.ProcessList?.Count > 0)
                {
                    var triggerWS = new BusinessProcessManualTriggerWS
                    {
                        RequestData = new BusinessProcessManualTriggerRequest
                        {
                            mainProcessId = form.Entity.ProcessList[0].Id.GetValueOrDefault()
                        }
                    };
                    triggerWS.AddResponseCallback((IWebService<BusinessProcessManualTriggerResponse> wsResponse) =>
                    {
                        // Only success gives feedback. Errors produce no toast here.
                        if (!wsResponse.HasError)
                        {
                            ShowToast(Strings.MSG_FORM_MANUAL_TRIGGER_SUCCESS, ToastType.Default, ToastDuration.Long);
                        }
                    });
                    triggerWS.Send();
                }
            });
        }

        public void ToggleFavorite(int index)
        {
            // Looks up the entry by its index in the listing and delegates to the overload below.
            ToggleFavorite(InternalListing[index]);
        }

        public void ToggleFavorite(Form form)
        {
            if (form == null || form.Entity == null)
            {
                return;
            }
            // Requests the negation of the current flag, treating a missing value as false. Null
            // or false therefore sends true, and true sends false. The local entity is not changed
            // here.
            bool isFavorite = !form.Entity.IsFavorite.GetValueOrDefault();
            new UpdateIsFavoriteWS
            {
                IsFavorite = isFavorite,
                Id = form.Entity.Id.GetValueOrDefault()
            }.Send();
        }
        
        /// <summary>
        /// Set false when the project picker opens and true when its callback runs, with a change
        /// notification, so views can react to the picker closing.
        /// </summary>
        public bool DialogDidFinish { get; set; }

        /// <summary>
        /// Shows a dialog to select projects and change <see cref="FormListingViewModel.SelectedProject"/>
        /// </summary>
        public ICommand ShowProjectListCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Picker ids: 0 is "All", 1 is "_Global", and each resource context gets its
                    // index plus 2. With two contexts the ids are 0, 1, 2 and 3.
                    var selectionItems = new List<ListPickerDialogItem>
                    {
                        new ListPickerDialogItem
                        {
                            ItemText = ALL_PROJECT,
                            ItemId = 0,
                            IsSelected = SelectedProject.Equals(ALL_PROJECT)
                        }
                    };

                    selectionItems.Add(new ListPickerDialogItem
                        {
                            ItemText = GLOBAL_PROJECT,
                            ItemId = 1,
                            IsSelected = SelectedProject.Equals(GLOBAL_PROJECT)
                        }
                    );

                    selectionItems.AddRange(ResourceContexts.Select((r, index) =>
                    {
                        return new ListPickerDialogItem
                        {
                            ItemText = r.name,
                            ItemId = index + 2,
                            IsSelected = SelectedProject.Equals(r.name)
                        };
                    }));

                    DialogDidFinish = false;
                    DialogViewPresenter.ShowDialog<ListPickerDialogResult<ListPickerDialogItem>>(new TextListPickerDialogViewModel

                    {
                        Title = Strings.UI_CHOOSE_A_PROJECT,

                        Items = selectionItems,

                        Style = DialogStyle.Middle
                    }, (ListPickerDialogResult<ListPickerDialogItem> result) =>
                    {
                        //Don't make any changes if they canceled the dialog or reselected the currently selected one
                        if (!result.IsCanceled && !SelectedProject.Equals(result.SelectedItem.ItemText))
                        {
                            var selectedResource = ResourceContexts.FirstOrDefault(r => {
                                return result.SelectedItem.ItemText.Equals(r.name);
                            });
                            
                            // The refresh starts from the first page with the search text cleared.
                            // The project id is set on the listing right after this call.
                            InternalListing.RedownloadListing(0, 20, String.Empty);
                            // Cases are picked by ItemId. Only ids of 2 and above use the context
                            // matched by name.
                            if (result.SelectedItem.ItemId == 0)
                            {
                                SelectedProject = ALL_PROJECT;
                                InternalListing.ProjectId = "no_context";
                            }
                            else if (result.SelectedItem.ItemId == 1)
                            {
                                SelectedProject = GLOBAL_PROJECT;
                                InternalListing.ProjectId = "";
                            }
                            else
                            {
                                SelectedProject = result.SelectedItem.ItemText;
                                // Uses the first context whose name matches the chosen text. Its
                                // id becomes the listing's project id.
                                InternalListing.ProjectId = selectedResource.id;
                            }
                            RaisePropertyChanged(() => SelectedProject);
                        }

                        // Runs even when canceled or unchanged, so listeners always learn the
                        // dialog closed.
                        DialogDidFinish = true;
                        RaisePropertyChanged(() => DialogDidFinish);
                    });
                });
            }
        }

        void OnListingRefreshed(object sender, EventArgs e)
        {
            // A failed refresh shows the error, then navigates back once the user dismisses it.
            if (e is ErrorEventArgs) {
                //If there's an error, show an error and go back
                ShowError(((ErrorEventArgs)e).Error, (ignore) => {
                    BackCommand.Execute(null);
                });
            }
            else {
                // A successful refresh re-raises every property derived from the listing's state,
                // so bound views update their empty, loading and selection state.
                RaisePropertyChanged(() => Initialized);
                RaisePropertyChanged(() => IsLoading);
                RaisePropertyChanged(() => IsEmpty);
                RaisePropertyChanged(() => InitializedAndEmpty);
                RaisePropertyChanged(() => IsEmptyOrLoading);
                RaisePropertyChanged(() => EmptyString);
                RaisePropertyChanged(() => CanShowSelect);
                OnListingUpdated(EventArgs.Empty);
            }
        }

       void StartTimer()
        {
            lock (_timerLock) {
                // Disposing the previous timer before making a new one means only the most recent
                // keystroke's timer can fire.
                if (_timer != null) { _timer.Dispose(); }
                // Created with 1000 and 0 as its timing arguments. When it fires, OnTimerFire runs
                // the search.
                _timer = new PclTimer(OnTimerFire, null, 1000, 0);
            }
        }

        void CancelTimer()
        {
            lock (_timerLock) {
                if (_timer != null) {
                    _timer.Dispose();
                    _timer = null;
                }
            }
        }

        void OnTimerFire(object state)
        {
            // Clears the timer before searching. StartSearchCommand would cancel it too, and doing
            // it here first leaves _timer null.
            CancelTimer();
            StartSearchCommand.Execute(null);
        }

        private bool _isShowingThumbnail;
        public bool IsShowingThumbnail {
            get {
                return _isShowingThumbnail;
            }
            set {
                _isShowingThumbnail = value;
                RaisePropertyChanged(() => IsShowingThumbnail);
            }
        }

        public ICommand ToggleThumbnailCommand {
            get {
                // Flips between list and grid. The menu label in ToggleThumbnailCommandText names
                // the mode you switch to.
                return new MvxCommand(() => IsShowingThumbnail = !IsShowingThumbnail);
            }
        }

        public string ToggleThumbnailCommandText {
            get {
                // Names the other mode: while thumbnails show, it offers the list view, otherwise
                // the grid view.
                return IsShowingThumbnail ? Strings.UI_SHOW_LIST : Strings.UI_SHOW_GRID;
            }
        }

        public string ShowListText
        {
            get
            {
                return Strings.UI_SHOW_LIST;
            }
        }
        
        public string ShowGridText
        {
            get
            {
                return Strings.UI_SHOW_GRID;
            }
        }


        public ICommand MoreCommand {
            get {
                return new MvxCommand(() => {
                    var items = new List<MenuListPickerDialogItem>();
                    // Offers two fixed actions, refresh and list/grid toggle. The toggle's label
                    // is read when the menu opens.
                    items.Add(new MenuListPickerDialogItem { ItemCommand = RefreshCommand, ItemText = RefreshText });
                    items.Add(new MenuListPickerDialogItem { ItemCommand = ToggleThumbnailCommand, ItemText = ToggleThumbnailCommandText });
                    var vm = new MenuListPickerDialogViewModel();
                    vm.Title = ContextMenuTitle;
                    vm.Items = items;
                    vm.CancelText = CancelText;
                    Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog<ListPickerDialogResult<MenuListPickerDialogItem>>(vm, (result) => {
                        if (result != null && !result.IsCanceled) {
                            result.SelectedItem.ItemCommand.Execute(null);
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Checkboxes, and so multi-selection for offline actions, follow the offline-forms
        /// setting.
        /// </summary>
        public override bool ShouldShowCheckbox
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormsSupportOfflineForms;
            }
        }

        public override void NotifyMenuChange()
        {
            base.NotifyMenuChange();
            // CanMakeOffline depends on the current selection, so it is re-raised whenever the
            // menu state changes.
            RaisePropertyChanged(() => CanMakeOffline);
        }

        public override List<MenuListPickerDialogItem> AvailableMenuItems()
        {
            var items = new List<MenuListPickerDialogItem>();
            // Each action is listed only when it applies to the current selection, so the list may
            // be empty.
            if (CanMakeOffline)
            {
                items.Add(new MenuListPickerDialogItem { ItemCommand = MakeOfflineCommand, ItemText = MakeOfflineText });
            }
            if (CanUpdateRelatedTables)
            {
                items.Add(new MenuListPickerDialogItem { ItemCommand = UpdateRelatedTablesCommand, ItemText = UpdateRelatedTablesText });
            }
            return items;
        }

        /// <summary>
        /// Only the offline action counts here. Updating related tables alone doesn't count as more
        /// actions.
        /// </summary>
        public override bool HaveMoreActions { get { return CanMakeOffline; } }

        public override List<MenuListPickerDialogItem> AvailableMenuItemsFor(Form entry)
        {
            var items = new List<MenuListPickerDialogItem>();

            // The one entry is wrapped in an array so the commands can reuse the multi-entry
            // overloads.
            var entries = new Form[] { entry };
            if (CanMakeOfflineFor(entry))
            {
                items.Add(new MenuListPickerDialogItem
                {
                    ItemCommand = new MvxCommand(() => { MakeOffline(entries); }),
                    ItemText = MakeOfflineText
                });
            }

            if (CanUpdateRelatedTablesFor(entry))
            {
                items.Add(new MenuListPickerDialogItem
                {
                    ItemCommand = new MvxCommand(() => { UpdateRelatedTables(entries); }),
                    ItemText = UpdateRelatedTablesText
                });
            }
            return items;
        }

        public override bool HaveMoreActionsFor(Form entry)
        {
            return Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormsSupportOfflineForms;
        }

        public bool CanMakeOffline
        {
            get
            {
                if(Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
                {
                    return false;
                }
                // False for PA users. Otherwise it needs a non-empty selection, offline-forms
                // support, and every selected entry must have a starting form. When auto-offline
                // is supported, each entry's first step must also have AutoOffline set to true.
                // For example, three selected forms where one first step has AutoOffline false
                // give false.
                return SelectedCount > 0 && Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormsSupportOfflineForms && SelectedItems.All(((entry) => HasStartingForm(entry) && (Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormsSupportAutoOffline ? entry.Entity.GetFirstStep()?.AutoOffline == true : true)));
            }
        }

        public bool CanMakeOfflineFor(Form entry)
        {
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
            {
                return false;
            }
            // Applies the same rules as CanMakeOffline to a single entry.
            return Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormsSupportOfflineForms && HasStartingForm(entry) && (Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormsSupportAutoOffline ? entry.Entity.GetFirstStep()?.AutoOffline == true : true);
        }

        public string MakeOfflineText
        {
            get
            {
                // Windows tablets use the download label, and every other platform uses the
                // make-offline label.
                if  (BaseApp.Platform == PlatformType.Windows && BaseApp.Device == DeviceType.Tablet)
                {
                    return Strings.UI_DOWNLOAD;
                }; 
                return Strings.UI_MAKE_OFFLINE;
           }
        }

        public ICommand MakeOfflineCommand
        {
            get
            {
                return new MvxCommand(MakeOffline);
            }
        }

        public void MakeOffline()
        {
            // Copies the selection to an array before ClearAll empties it.
            MakeOffline(SelectedItems.ToArray());
            ClearAll();
        }

        public void MakeOffline(Form[] entries)
        {
            // Builds one save operation covering the entity of each entry.
            OfflineSaveOperation op = OfflineSaveOperation.OfflineSave(entries.Select(entry => entry.Entity).ToList(), null, true);
            // Uses the background runner when one is registered, and otherwise queues the
            // operation on the default queue.
            if (Mvx.IoCProvider.CanResolve<IBackgroundUtil>()) {
                Mvx.IoCProvider.Resolve<IBackgroundUtil>().RunOperationBackgroundSafe(op);
            }
            else {
                op.AddToDefaultQueue();
            }
        }

        public bool CanUpdateRelatedTables
        {
            // Unlike CanMakeOffline, one qualifying selected entry is enough.
            get { return Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormsSupportOfflineForms && SelectedCount > 0 && SelectedItems.Any(entry => CanUpdateRelatedTablesFor(entry)); }
        }

        public bool CanUpdateRelatedTablesFor(Form entry)
        {
            // Requires offline-forms support and offline data stored for this form at the
            // configured form URL. Only then does it check whether the first step's associated
            // form has lookup rules.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormsSupportOfflineForms
                && Mvx.IoCProvider.Resolve<IOfflineFormManager>().HasOfflineData(entry.Entity.Id.Value, Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormUrl))
            {
                return Mvx.IoCProvider.Resolve<IOfflineLookupManager>().HasLookupRules(Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormUrl, entry.Entity.GetFirstStep().AssociatedForm);
            }
            return false;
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
            // Copies the selection first, as ClearAll runs right after.
            UpdateRelatedTables(SelectedItems.ToArray());
            ClearAll();
        }

        public void UpdateRelatedTables(Form[] entries)
        {
            var formIds = new List<int>();
            foreach (var entry in entries)
            {
                OfflineFormEntity offlineForm = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineForm(entry.Entity.Id.Value, Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormUrl);
                // Entries with no offline copy or a form id of 0 or less are skipped, so the
                // operation may get an empty array.
                if (offlineForm != null && offlineForm.FormId > 0)
                {
                    formIds.Add(offlineForm.FormId);
                }
            }
            OfflineUpdateFormLookupTableOperation.UpdateFormLookupTable(formIds.ToArray(), null);
        }

        #region Task Dialog
        public virtual bool ShouldShowTask
        {
            get
            {
                // The task properties below read the shared task manager's detail view model. When
                // it is null they fall back to defaults: hidden, empty text, progress 0 of 100.
                return (null == Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel)
                ? false
                : !Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel.ShowDetails;
            }
            // The setter does nothing. Visibility comes only from the task manager.
            set
            {
            }
        }

        public virtual string TaskBarTitle
        {
            get
            {
                return (null == Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel)
                ? ""
                : Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel.Title;
            }
        }

        public virtual string ButtonString
        {
            get
            {
                return Strings.UI_DETAIL;
            }
        }

        public virtual string ProgressPercentText
        {
            get
            {
                return (null == Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel)
                ? ""
                : Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel.ProgressPercentText;
            }
        }

        public virtual string ProgressDetailText
        {
            get
            {
                return (null == Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel)
                ? ""
                : Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel.ProgressDetailText;
            }
        }

        public virtual int Progress
        {
            get
            {
                return (null == Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel)
                ? 0
                : Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel.Progress;
            }
        }

        public virtual int Max
        {
            get
            {
                return (null == Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel)
                ? 100
                : Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel.Max;
            }
        }

        public virtual ICommand ShowDetailsCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Marks the details as shown when a detail view model exists, then resumes the
                    // task dialog in either case.
                    if (null != Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel)
                    {
                        Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel.ShowDetails = true;
                    }
                    Mvx.IoCProvider.Resolve<ITaskManager>().ResumeTaskDialog();
                });
            }
        }

        protected virtual void PropertyChangedCall(object o, PropertyChangedEventArgs e)
        {
            // A change to ShouldShowTask refreshes only that property. Any other change refreshes
            // the whole task bar.
            if (e.PropertyName == nameof(ShouldShowTask))
            {
                RaisePropertyChanged(() => ShouldShowTask);
            }
            else
            {
                RaisePropertyChanged(() => ShouldShowTask);
                RaisePropertyChanged(() => TaskBarTitle);
                RaisePropertyChanged(() => ProgressPercentText);
                RaisePropertyChanged(() => ProgressDetailText);
                RaisePropertyChanged(() => Max);
                RaisePropertyChanged(() => Progress);
            }

        }

        protected virtual void InitListener()
        {
            // Removing before adding keeps one subscription even if InitListener runs more than
            // once for this instance.
            Mvx.IoCProvider.Resolve<ITaskManager>().PropertyChanged -= PropertyChangedCall;
            Mvx.IoCProvider.Resolve<ITaskManager>().PropertyChanged += PropertyChangedCall;
        }

        protected virtual void DisposeListener()
        {
            Mvx.IoCProvider.Resolve<ITaskManager>().PropertyChanged -= PropertyChangedCall;
        }

        #endregion
    }
}
