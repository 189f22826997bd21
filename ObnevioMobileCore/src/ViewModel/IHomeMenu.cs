/*
 * Home menu contract: settable label texts, one settable highlight flag per destination, a
 * get-only ICommand per destination plus logout, entry selection and a repository list dialog, and
 * a MenuItems dictionary mapping each header to its items. UpdateIndicators refreshes state the
 * implementation holds. The enums below share the namespace: menu header kinds, import contexts,
 * and the navigation stacks the menu switches between.
 */
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross.Commands;
using System.Collections.Generic;
using System.Windows.Input;

namespace Obnevio.Mobile.Core.ViewModel
{
    public interface IHomeMenu
    {
        string ShowBrowserText { get; set; }
        string ShowFormsText { get; set; }
        string ShowLibraryText { get; set; }
        string ShowSearchText { get; set; }
        string ShowUploadsText { get; set; }
        string ShowStarredText { get; set; }
        string ShowRecentText { get; set; }
        string ShowOfflineText { get; set; }
        string ShowHelpText { get; set; }
        string ShowInformationText { get; set; }
        string ShowTeamText { get; set; }
        string LogOutText { get; set; }
        string SettingsText { get; set; }
        /// <summary>
        /// TaskCountText and ShouldShowTaskCount are get-only, unlike the other labels, so callers
        /// read them but never set them.
        /// </summary>
        string TaskCountText { get; }

        string ShowOfflineFormText { get; set; }
        string ShowMapText { get; set; }

        /// <summary>
        /// Nothing in the interface keeps these flags mutually exclusive, so how many are true at
        /// once is up to the implementation.
        /// </summary>
        bool IsTasksHighlighted { get; set; }
        bool IsHistoryHighlighted { get; set; }
        bool IsBrowserHighlighted { get; set; }
        bool IsFormsHighlighted { get; set; }
        bool IsDraftsHighlighted { get; set; }
        bool IsLibraryHighlighted { get; set; }
        bool IsSearchHighlighted { get; set; }
        bool IsUploadsHighlighted { get; set; }
        bool IsStarredHighlighted { get; set; }
        bool IsRecentHighlighted { get; set; }
        bool IsOfflineHighlighted { get; set; }
        bool IsHelpHighlighted { get; set; }
        bool IsSettingHighlighted { get; set; }
        bool IsTeamHighlighted { get; set; }
        bool IsLogOutHighlighted { get; set; }

        bool IsOfflineFilesHighlighted { get; set; }
        bool ShouldShowTaskCount { get; }

        bool IsOfflineFormsHighlighted { get; set; }
        bool IsOfflineProcessesHighlighted { get; set; }
        bool IsMapHighlighted { get; set; }

        ICommand ShowTasksCommand { get; }
        ICommand ShowHistoryCommand { get; }
        ICommand ShowBrowserCommand { get; }
        ICommand ShowFormsCommand { get; }
        ICommand ShowDraftsCommand { get; }
        ICommand ShowLibraryCommand { get; }
        ICommand ShowSearchCommand { get; }
        ICommand ShowUploadsCommand { get; }
        ICommand ShowStarredCommand { get; }
        ICommand ShowRecentCommand { get; }
        ICommand ShowOfflineCommand { get; }
        ICommand ShowHelpCommand { get; }
        ICommand ShowSettingCommand { get; }
        ICommand ShowTeamCommand { get; }
        ICommand LogoutCommand { get; }
        ICommand EntrySelectedCommand { get; }

        ICommand ShowOfflineFormsCommand { get; }
        ICommand ShowMapCommand { get; }
        ICommand ShowRepoListInDialogCommand { get; }

        /// <summary>
        /// Takes no arguments and returns nothing, so it works only on state the implementation
        /// already has.
        /// </summary>
        void UpdateIndicators();
        /// <summary>
        /// Each header maps to its item list; as a Dictionary, its enumeration order is not part of
        /// the contract.
        /// </summary>
        Dictionary<MenuHeaderItem, List<MenuItem>> MenuItems { get; set; }
    }

    public enum MenuHeaderType
    {
        Form, Repository, LocalFiles, SingleItem, Logout
    }

    public enum ImportContextType
    {
        BriefCase, Edoc, EdocOffline, EdocToForms, Others
    }
    /// <summary>
    /// Values match most highlight flags, but Search and LogOut have no value here, while
    /// RecycleBin, Shared and CustomSearchLanding have no highlight flag.
    /// </summary>
    public enum ViewModelStackType
    {
        Browser,
        Forms,
        Library,
        Upload,
        Setting,
        Help,
        Tasks,
        Offline,
        Drafts,
        History,
        Team,
        OfflineFiles,
        Recent,
        Starred,
        OfflineForms,
        OfflineProcesses,
        Map,
        RecycleBin,
        Shared,
        CustomSearchLanding
    }
}
