/*
 * Shows a home menu to bound views by passing every label, highlight flag, command and the grouped
 * MenuItems through to an optional inner IHomeMenu, with neutral values when there is none. No
 * menu state lives here: reads and writes go straight through, so the inner menu holds all the
 * state. Both constructors subscribe to task count messages on the messenger and to the offline
 * form manager's count event. Each handler asks the inner menu to recompute its indicators, raises
 * change notices so bindings read the values again, and then runs MenuUpdatedAction. Both
 * subscriptions stay in place until Dispose removes them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Resources;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.ViewModel
{
    /// <summary>
    /// Menu view model that forwards every member to an inner IHomeMenu and, without one, falls
    /// back to empty text, false flags and do-nothing commands.
    /// </summary>
    public class HomeMenuViewModel : ContentViewModel, IHomeMenu
    {
        /// <summary>
        /// Stays null when built with the parameterless constructor; every member below checks for
        /// that.
        /// </summary>
        private readonly IHomeMenu _homeMenu = null;
        /// <summary>
        /// Held so Dispose can unsubscribe from task count messages.
        /// </summary>
        protected MvxSubscriptionToken TaskCountToken;

        #region IHomeMenu implementation

        /// <summary>
        /// Text properties follow one pattern: reads return the inner value or an empty string, and
        /// writes reach the inner menu or are dropped. With no inner menu, setting this to "Browse"
        /// and reading it back gives an empty string.
        /// </summary>
        public string ShowBrowserText
        {
            get
            {
                // The fallback is an empty string rather than null, so a view bound here shows a
                // blank label when there is no inner menu.
                return _homeMenu == null ? string.Empty : _homeMenu.ShowBrowserText;
            }
            set
            {
                if (_homeMenu != null)
                {
                    // The setter raises no change notice of its own, so a view bound here shows
                    // the new text only when something else raises that notice.
                    _homeMenu.ShowBrowserText = value;
                }
            }
        }

        public string ShowFormsText
        {
            get
            {
                return _homeMenu == null ? string.Empty : _homeMenu.ShowFormsText;
            }
            set
            {
                if (_homeMenu != null)
                {
                    _homeMenu.ShowFormsText = value;
                }
            }
        }

        public string ShowLibraryText
        {
            get
            {
                return _homeMenu == null ? string.Empty : _homeMenu.ShowLibraryText;
            }
            set
            {
                if (_homeMenu != null)
                {
                    _homeMenu.ShowLibraryText = value;
                }
            }
        }

        public string ShowSearchText
        {
            get
            {
                return _homeMenu == null ? string.Empty : _homeMenu.ShowSearchText;
            }
            set
            {
                if (_homeMenu != null)
                {
                    _homeMenu.ShowSearchText = value;
                }
            }
        }

        public string ShowUploadsText
        {
            get
            {
                return _homeMenu == null ? string.Empty : _homeMenu.ShowUploadsText;
            }
            set
            {
                if (_homeMenu != null)
                {
                    _homeMenu.ShowUploadsText = value;
                }
            }
        }

        public string ShowStarredText
        {
            get
            {
                return _homeMenu == null ? string.Empty : _homeMenu.ShowStarredText;
            }
            set
            {
                if (_homeMenu != null)
                {
                    _homeMenu.ShowStarredText = value;
                }
            }
        }

        public string ShowRecentText
        {
            get
            {
                return _homeMenu == null ? string.Empty : _homeMenu.ShowRecentText;
            }
            set
            {
                if (_homeMenu != null)
                {
                    _homeMenu.ShowRecentText = value;
                }
            }
        }

        public string ShowOfflineText
        {
            get
            {
                return _homeMenu == null ? string.Empty : _homeMenu.ShowOfflineText;
            }
            set
            {
                if (_homeMenu != null)
                {
                    _homeMenu.ShowOfflineText = value;
                }
            }
        }

        public string ShowHelpText
        {
            get
            {
                return _homeMenu == null ? string.Empty : _homeMenu.ShowHelpText;
            }
            set
            {
                if (_homeMenu != null)
                {
                    _homeMenu.ShowHelpText = value;
                }
            }
        }

        public string ShowInformationText
        {
            get
            {
                return _homeMenu == null ? string.Empty : _homeMenu.ShowInformationText;
            }
            set
            {
                if (_homeMenu != null)
                {
                    _homeMenu.ShowInformationText = value;
                }
            }
        }

        public string ShowTeamText
        {
            get
            {
                return _homeMenu == null ? string.Empty : _homeMenu.ShowTeamText;
            }
            set
            {
                if (_homeMenu != null)
                {
                    _homeMenu.ShowTeamText = value;
                }
            }
        }

        public string LogOutText
        {
            get
            {
                return _homeMenu == null ? string.Empty : _homeMenu.LogOutText;
            }
            set
            {
                if (_homeMenu != null)
                {
                    _homeMenu.LogOutText = value;
                }
            }
        }

        /// <summary>
        /// The setter below still drops the value when there is no inner menu, so this caption
        /// stays the resource text until an inner menu exists.
        /// </summary>
        public string SettingsText
        {
            get
            {
                // Settings is the one label with a fallback text, so it still shows a caption
                // without an inner menu.
                return _homeMenu == null ? Strings.UI_SETTINGS : _homeMenu.SettingsText;
            }
            set
            {
                if (_homeMenu != null)
                {
                    _homeMenu.SettingsText = value;
                }
            }
        }

        public string ShowOfflineFormText
        {
            get
            {
                return _homeMenu == null ? string.Empty : _homeMenu.ShowOfflineFormText;
            }
            set
            {
                if (_homeMenu != null)
                {
                    _homeMenu.ShowOfflineFormText = value;
                }
            }
        }

        /// <summary>
        /// Read-only here, because the count text comes from the inner menu. This view model raises
        /// its change notice only when a TaskCountMessage arrives, not on offline count updates.
        /// </summary>
        public string TaskCountText
        {
            get
            {
                return _homeMenu == null ? string.Empty : _homeMenu.TaskCountText;
            }
        }

        public string ShowMapText
        {
            get
            {
                return _homeMenu == null ? string.Empty : _homeMenu.ShowMapText;
            }
            set
            {
                if (_homeMenu != null)
                {
                    _homeMenu.ShowMapText = value;
                }
            }
        }

        /// <summary>
        /// Flag getters stop at the null check, so the inner menu is never touched without one and
        /// every flag reads false.
        /// </summary>
        public bool IsTasksHighlighted
        {
            get { return _homeMenu != null && _homeMenu.IsTasksHighlighted; }
            set
            {
                if (_homeMenu != null)
                {
                    // Without an inner menu, writing true is discarded, so a later read still
                    // gives false.
                    _homeMenu.IsTasksHighlighted = value;
                }
            }
        }

        public bool IsHistoryHighlighted
        {
            get { return _homeMenu != null && _homeMenu.IsHistoryHighlighted; }
            set
            {
                if (_homeMenu != null)
                {
                    _homeMenu.IsHistoryHighlighted = value;
                }
            }
        }

        public bool IsBrowserHighlighted
        {
            get { return _homeMenu != null && _homeMenu.IsBrowserHighlighted; }
            set
            {
                if (_homeMenu != null)
                {
                    _homeMenu.IsBrowserHighlighted = value;
                }
            }
        }

        public bool IsFormsHighlighted
        {
            get { return _homeMenu != null && _homeMenu.IsFormsHighlighted; }
            set
            {
                if (_homeMenu != null)
                {
                    _homeMenu.IsFormsHighlighted = value;
                }
            }
        }

        public bool IsDraftsHighlighted
        {
            get { return _homeMenu != null && _homeMenu.IsDraftsHighlighted; }
            set
            {
                if (_homeMenu != null)
                {
                    _homeMenu.IsDraftsHighlighted = value;
                }
            }
        }

        public bool IsLibraryHighlighted
        {
            get { return _homeMenu != null && _homeMenu.IsLibraryHighlighted; }
            set
            {
                if (_homeMenu != null)
                {
                    _homeMenu.IsLibraryHighlighted = value;
                }
            }
        }

        public bool IsSearchHighlighted
        {
            get { return _homeMenu != null && _homeMenu.IsSearchHighlighted; }
            set
            {
                if (_homeMenu != null)
                {
                    _homeMenu.IsSearchHighlighted = value;
                }
            }
        }

        public bool IsUploadsHighlighted
        {
            get { return _homeMenu != null && _homeMenu.IsUploadsHighlighted; }
            set
            {
                if (_homeMenu != null)
                {
                    _homeMenu.IsUploadsHighlighted = value;
                }
            }
        }

        public bool IsStarredHighlighted
        {
            get { return _homeMenu != null && _homeMenu.IsStarredHighlighted; }
            set
            {
                if (_homeMenu != null)
                {
                    _homeMenu.IsStarredHighlighted = value;
                }
            }
        }

        public bool IsRecentHighlighted
        {
            get { return _homeMenu != null && _homeMenu.IsRecentHighlighted; }
            set
            {
                if (_homeMenu != null)
                {
                    _homeMenu.IsRecentHighlighted = value;
                }
            }
        }
        public bool IsOfflineHighlighted
        {
            get { return _homeMenu != null && _homeMenu.IsOfflineHighlighted; }
            set
            {
                if (_homeMenu != null)
                {
                    _homeMenu.IsOfflineHighlighted = value;
                }
            }
        }

        public bool IsHelpHighlighted
        {
            get { return _homeMenu != null && _homeMenu.IsHelpHighlighted; }
            set
            {
                if (_homeMenu != null)
                {
                    _homeMenu.IsHelpHighlighted = value;
                }
            }
        }

        public bool IsSettingHighlighted
        {
            get { return _homeMenu != null && _homeMenu.IsSettingHighlighted; }
            set
            {
                if (_homeMenu != null)
                {
                    _homeMenu.IsSettingHighlighted = value;
                }
            }
        }

        public bool IsTeamHighlighted
        {
            get { return _homeMenu != null && _homeMenu.IsTeamHighlighted; }
            set
            {
                if (_homeMenu != null)
                {
                    _homeMenu.IsTeamHighlighted = value;
                }
            }
        }

        public bool IsLogOutHighlighted
        {
            get { return _homeMenu != null && _homeMenu.IsLogOutHighlighted; }
            set
            {
                if (_homeMenu != null)
                {
                    _homeMenu.IsLogOutHighlighted = value;
                }
            }
        }

        public bool IsOfflineFilesHighlighted
        {
            get { return _homeMenu != null && _homeMenu.IsOfflineFilesHighlighted; }
            set
            {
                if (_homeMenu != null)
                {
                    _homeMenu.IsOfflineFilesHighlighted = value;
                }
            }
        }

        public bool IsOfflineFormsHighlighted
        {
            get { return _homeMenu != null && _homeMenu.IsOfflineFormsHighlighted; }
            set
            {
                if (_homeMenu != null)
                {
                    _homeMenu.IsOfflineFormsHighlighted = value;
                }
            }
        }

        public bool IsOfflineProcessesHighlighted
        {
            get { return _homeMenu != null && _homeMenu.IsOfflineProcessesHighlighted; }
            set
            {
                if (_homeMenu != null)
                {
                    _homeMenu.IsOfflineProcessesHighlighted = value;
                }
            }
        }

        public bool IsMapHighlighted
        {
            get { return _homeMenu != null && _homeMenu.IsMapHighlighted; }
            set
            {
                if (_homeMenu != null)
                {
                    _homeMenu.IsMapHighlighted = value;
                }
            }
        }

        /// <summary>
        /// Read-only, like TaskCountText. Its change notice comes only from HandleTaskCountMessage.
        /// </summary>
        public bool ShouldShowTaskCount
        {
            get
            {
                // Nullable compare: false when there is no inner menu.
                return _homeMenu?.ShouldShowTaskCount == true;
            }
        }

        /// <summary>
        /// Commands come straight from the inner menu, so whether repeated reads return the same
        /// instance depends on that menu. Only the fallback is a new instance on each read.
        /// </summary>
        public ICommand ShowTasksCommand
        {
            get
            {
                if (_homeMenu == null)
                {
                    // An empty command instead of null keeps bindings from failing without an
                    // inner menu; a new one is made on each read.
                    return new MvxCommand(() => { });
                }
                return _homeMenu.ShowTasksCommand;
            }
        }

        public ICommand ShowHistoryCommand
        {
            get
            {
                if (_homeMenu == null)
                {
                    return new MvxCommand(() => { });
                }
                return _homeMenu.ShowHistoryCommand;
            }
        }

        public ICommand ShowBrowserCommand
        {
            get
            {
                if (_homeMenu == null)
                {
                    return new MvxCommand(() => { });
                }
                return _homeMenu.ShowBrowserCommand;
            }
        }

        public ICommand ShowFormsCommand
        {
            get
            {
                if (_homeMenu == null)
                {
                    return new MvxCommand(() => { });
                }
                return _homeMenu.ShowFormsCommand;
            }
        }

        /// <summary>
        /// Drafts, like tasks and history, has a command and a highlight flag here but no text
        /// property.
        /// </summary>
        public ICommand ShowDraftsCommand
        {
            get
            {
                if (_homeMenu == null)
                {
                    return new MvxCommand(() => { });
                }
                return _homeMenu.ShowDraftsCommand;
            }
        }

        public ICommand ShowLibraryCommand
        {
            get
            {
                if (_homeMenu == null)
                {
                    return new MvxCommand(() => { });
                }
                return _homeMenu.ShowLibraryCommand;
            }
        }

        public ICommand ShowSearchCommand
        {
            get
            {
                if (_homeMenu == null)
                {
                    return new MvxCommand(() => { });
                }
                return _homeMenu.ShowSearchCommand;
            }
        }

        public ICommand ShowUploadsCommand
        {
            get
            {
                if (_homeMenu == null)
                {
                    return new MvxCommand(() => { });
                }
                return _homeMenu.ShowUploadsCommand;
            }
        }

        public ICommand ShowStarredCommand
        {
            get
            {
                if (_homeMenu == null)
                {
                    return new MvxCommand(() => { });
                }
                return _homeMenu.ShowStarredCommand;
            }
        }

        public ICommand ShowRecentCommand
        {
            get
            {
                if (_homeMenu == null)
                {
                    return new MvxCommand(() => { });
                }
                return _homeMenu.ShowRecentCommand;
            }
        }

        public ICommand ShowOfflineCommand
        {
            get
            {
                if (_homeMenu == null)
                {
                    return new MvxCommand(() => { });
                }
                return _homeMenu.ShowOfflineCommand;
            }
        }

        public ICommand ShowHelpCommand
        {
            get
            {
                if (_homeMenu == null)
                {
                    return new MvxCommand(() => { });
                }
                return _homeMenu.ShowHelpCommand;
            }
        }

        public ICommand ShowSettingCommand
        {
            get
            {
                if (_homeMenu == null)
                {
                    return new MvxCommand(() => { });
                }
                return _homeMenu.ShowSettingCommand;
            }
        }

        public ICommand ShowTeamCommand
        {
            get
            {
                if (_homeMenu == null)
                {
                    return new MvxCommand(() => { });
                }
                return _homeMenu.ShowTeamCommand;
            }
        }

        /// <summary>
        /// Log out uses the same fallback as the other commands, so without an inner menu, running
        /// it does nothing.
        /// </summary>
        public ICommand LogoutCommand
        {
            get
            {
                if (_homeMenu == null)
                {
                    return new MvxCommand(() => { });
                }
                return _homeMenu.LogoutCommand;
            }
        }

        /// <summary>
        /// The fallback takes no parameter, so without an inner menu any selected entry passed in
        /// by a binding is ignored.
        /// </summary>
        public ICommand EntrySelectedCommand
        {
            get
            {
                if (_homeMenu == null)
                {
                    return new MvxCommand(() => { });
                }
                return _homeMenu.EntrySelectedCommand;
            }
        }

        public ICommand ShowOfflineFormsCommand
        {
            get
            {
                if (_homeMenu == null)
                {
                    return new MvxCommand(() => { });
                }
				return _homeMenu.ShowOfflineFormsCommand;
            }
        }


        public ICommand ShowMapCommand
        {
            get
            {
				if (_homeMenu == null)
                {
                    return new MvxCommand(() => { });
                }
                return _homeMenu.ShowMapCommand;
            }
        }

        public ICommand ShowRepoListInDialogCommand
        {
            get
            {
                if (_homeMenu == null)
                {
                    return new MvxCommand(() => { });
                }
                return _homeMenu.ShowRepoListInDialogCommand;
            }
        }

        public Dictionary<MenuHeaderItem, List<MenuItem>> MenuItems
        {
            get
            {
                if (_homeMenu == null)
                {
                    // A new empty dictionary on each read without an inner menu, so changes made
                    // to it are lost.
                    return new Dictionary<MenuHeaderItem, List<MenuItem>>();
                }
                // The inner menu's own dictionary is returned, so edits a caller makes to it
                // change the inner menu's entries and raise no notice here.
                return _homeMenu.MenuItems;
            }
            set
            {
                // Without an inner menu the assignment is dropped.
                if (_homeMenu != null)
                {
                    // Replacing the dictionary raises no change notice from this class. Bound
                    // lists see the new value when a count handler next raises MenuItems.
                    _homeMenu.MenuItems = value;
                }
            }
        }

		/// <summary>
		/// Returns the wrapped menu as given, null included, so callers must check it before use.
		/// It is the only member here with no fallback.
		/// </summary>
		public IHomeMenu Menu
        {
            get
            {
                return _homeMenu;
            }
        }

        /// <summary>
        /// Releases both subscriptions made in the constructor so this view model does not keep
        /// getting count updates after disposal.
        /// </summary>
        public override void Dispose()
        {
            if (TaskCountToken != null)
            {
                Messenger.Unsubscribe<TaskCountMessage>(TaskCountToken);
                // Cleared so a second Dispose skips the unsubscribe.
                TaskCountToken = null;
            }
            // The manager is resolved again here; this removes the handler only if it returns the
            // same instance the constructor subscribed to.
            Mvx.IoCProvider.Resolve<IOfflineFormManager>().OfflineCountsUpdated -= OfflineTaskCountUpdated;
            // Base disposal runs last, so both handlers are removed before the base type is torn
            // down.
            base.Dispose();
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Without an inner menu the subscriptions are still made, and the handlers then only raise
        /// change notices.
        /// </summary>
        public HomeMenuViewModel() : base(null)
        {
            // The token is stored in a field because MvvmCross messenger subscriptions are weak by
            // default and end once their token is collected. Keeping the token also lets Dispose
            // unsubscribe.
            TaskCountToken = Messenger.Subscribe<TaskCountMessage>(HandleTaskCountMessage);
            // The manager's event holds a reference to this view model through the handler until
            // Dispose removes it, so an instance that is never disposed stays reachable from the
            // manager.
            Mvx.IoCProvider.Resolve<IOfflineFormManager>().OfflineCountsUpdated += OfflineTaskCountUpdated;
        }

        /// <summary>
        /// Passing null here behaves like the parameterless constructor, since every member checks
        /// the field and not this argument.
        /// </summary>
        public HomeMenuViewModel(IHomeMenu homeMenu) : base(null)
        {
            // The field is set before subscribing, so a message delivered right after subscription
            // already reaches the inner menu.
            _homeMenu = homeMenu;
            TaskCountToken = Messenger.Subscribe<TaskCountMessage>(HandleTaskCountMessage);
            Mvx.IoCProvider.Resolve<IOfflineFormManager>().OfflineCountsUpdated += OfflineTaskCountUpdated;
        }

        /// <summary>
        /// Offline count changes refresh the indicators just like online task counts, minus the
        /// task count text.
        /// </summary>
        private void OfflineTaskCountUpdated(object sender, int e)
        {
            // Indicators are refreshed before MenuItems is raised, so bound views read updated
            // counts.
            UpdateIndicators();
            // The int argument is not read: new counts reach the views through the inner menu's
            // recomputed indicators and this MenuItems notice. The lambda names the property, so
            // renaming MenuItems keeps the notice in step.
            RaisePropertyChanged(() => MenuItems);
            // Called after the change notices so listeners see the refreshed menu.
            if (MenuUpdatedAction != null)
            {
                // Runs on whatever thread raised the offline count event, since nothing here moves
                // the call to another thread.
                MenuUpdatedAction();
            }
        }

        #endregion

        #region Task Count Updated

        /// <summary>
        /// Virtual so derived menus can react to task counts; overrides that skip this lose the
        /// refresh.
        /// </summary>
        protected virtual void HandleTaskCountMessage(TaskCountMessage message)
        {
            // The message itself is not read. The task count flags are announced first, and the
            // indicators are then recomputed so that the MenuItems notice below reflects the new
            // counts.
            RaisePropertyChanged(() => ShouldShowTaskCount);
            RaisePropertyChanged(() => TaskCountText);
            UpdateIndicators();
            // MenuItems is announced even when the dictionary reference is unchanged, so bound
            // lists rebuild from the recomputed entries.
            RaisePropertyChanged(() => MenuItems);
            if (MenuUpdatedAction != null)
            {
                // Runs after every notice, so a callback that reads MenuItems or the flags sees
                // the refreshed values.
                MenuUpdatedAction();
            }
        }

        #endregion

        /// <summary>
        /// Public so callers can force a refresh. It does nothing without an inner menu and raises
        /// no change notices itself; the two count handlers raise them after calling it.
        /// </summary>
        public void UpdateIndicators()
        {
            if (_homeMenu != null)
            {
                _homeMenu.UpdateIndicators();
            }
        }

        /// <summary>
        /// Optional callback run after every count refresh.
        /// </summary>
        public System.Action MenuUpdatedAction { get; set; }
    }
}
