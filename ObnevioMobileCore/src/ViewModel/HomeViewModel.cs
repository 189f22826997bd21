/*
 * Builds the app's side navigation menu as a dictionary from header items to lists of menu items,
 * and turns each menu tap into a navigation to a listing, settings, help or offline screen.
 * UpdateMenuItems rebuilds the whole menu from the login state, server context, version flags and
 * add-on flags, then reconciles the highlighted group and child with the current StackType. Task
 * counts arrive through a messenger subscription and offline counts through an event; both are
 * attached in the constructor and detached in Dispose, and both patch badge numbers in place
 * before raising a change for MenuItems. Most Show methods follow one pattern: a null position
 * becomes default coordinates, a tap on the already highlighted entry only closes the menu, and
 * any other tap navigates with those coordinates and then calls the ViewModelDidDisappear hook.
 * Section expansion state is static and shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Operation.SessionOperation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Help;
using Obnevio.Mobile.Core.ViewModel.Listing;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MvvmCross.Navigation;

namespace Obnevio.Mobile.Core.ViewModel
{
  /// <summary>
  /// Each Show method passes the tapped position as HighlightedGroupId and HighlightedChildId in
  /// its navigation parameter. It also compares that position with this instance's own
  /// HighlightedGroupId and HighlightedChildId to tell whether the tap landed on the entry already
  /// shown.
  /// </summary>
  public class HomeViewModel : ContentViewModel, IHomeMenu
  {
    /// <summary>
    /// FormatTaskCounter returns this instead of the number for any count above 99, so 150 is shown
    /// as "99+".
    /// </summary>
    private const string TaskCountOverflow = "99+";

    /// <summary>
    /// Holding the token keeps the TaskCountMessage subscription alive for as long as this view
    /// model lives. Dispose unsubscribes with it.
    /// </summary>
    protected MvxSubscriptionToken TaskCountToken;
    /// <summary>
    /// Dispose unsubscribes with this token only when it is non-null, and then resets it to null.
    /// </summary>
    private MvxSubscriptionToken _closeOfflineLoginViewMessageToken;
    public IOfflineFormManager _offlineFormManager;

    /// <summary>
    /// Expansion flags for two collapsible menu sections, addressed by index 0 and 1. Both start
    /// expanded. Being static, the state is shared by all instances and lasts for the life of the
    /// process.
    /// </summary>
    private static bool[] _itemExpanded = new bool[] { true, true };

    /// <summary>
    /// When logged out this returns (2, 2), which is the Documents entry of the offline group in
    /// the logged-out layout. When logged in, the group is the number of selected form servers plus
    /// one if the repository is logged in, and the child is 0. For example, two form servers with a
    /// repository login give (3, 0).
    /// </summary>
    public static Tuple<int, int> OfflineFilesPosition
    {
      get
      {
        if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedIn)
          return new Tuple<int, int>(2, 2);

        return new Tuple<int, int>(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedFormServers.Count + (Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn ? 1 : 0), 0);
      }
    }

    /// <summary>
    /// Logged out, (2, 0) is the offline Tasks entry of the logged-out layout. Logged in, the group
    /// is computed the same way as in OfflineFilesPosition and the child is 1. For example, one
    /// form server without a repository login gives (1, 1).
    /// </summary>
    public static Tuple<int, int> OfflineFormsPosition
    {
      get
      {
        if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedIn)
          return new Tuple<int, int>(2, 0);

        return new Tuple<int, int>(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedFormServers.Count + (Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn ? 1 : 0), 1);
      }
    }

    public static Tuple<int, int> OfflinePosition = new Tuple<int, int>(0, 0);

    /// <summary>
    /// In the logged-out layout, group 0 child 2 is the all-processes entry that runs
    /// ShowFormsCommand.
    /// </summary>
    public static Tuple<int, int> OnlineFormsPosition => new Tuple<int, int>(0, 2);

    /// <summary>
    /// Always 2, the length of the static expansion array.
    /// </summary>
    public static int MenuItemCount => _itemExpanded.Length;

    /// <summary>
    /// An out-of-range index returns false rather than throwing, so callers may probe any index.
    /// </summary>
    public static bool ShouldExpandItem(int index)
    {
      if (index < 0 || index >= _itemExpanded.Length)
        return false;
      return _itemExpanded[index];
    }

    /// <summary>
    /// Stores the flag exactly as passed, and ShouldExpandItem later returns that value for the
    /// index. Out-of-range indices are silently ignored.
    /// </summary>
    public static void SetExpandedItem(int index, bool shouldCollapse)
    {
      if (index >= 0 && index < _itemExpanded.Length)
        _itemExpanded[index] = shouldCollapse;
    }

    /// <summary>
    /// Flips the stored flag. For example, index 0 goes from true (the initial state) to false;
    /// out-of-range indices do nothing.
    /// </summary>
    public static void ToggleExpandedItem(int index)
    {
      if (index >= 0 && index < _itemExpanded.Length)
        _itemExpanded[index] = !_itemExpanded[index];
    }

    /// <summary>
    /// Returns a new MenuItemPosition on every read. Each MenuItem therefore receives a snapshot of
    /// the highlight at build time, and UpdateHighlightedPosition pushes a fresh one after the
    /// highlight changes.
    /// </summary>
    public MenuItemPosition HighlightedPosition
    {
      get { return new MenuItemPosition(HighlightedGroupId, HighlightedChildId); }
    }

    /// <summary>
    /// Raised through OnCloseMenu. That happens when a tap targets the entry already highlighted,
    /// and after a successful automatic or credential-based repository switch.
    /// </summary>
    public event Action CloseMenu;

    private bool _isNavigationMenuHidden = true;
    /// <summary>
    /// Starts as true. The setter only stores the value and raises no property change.
    /// </summary>
    public bool IsNavigationMenuHidden
    {
      get { return _isNavigationMenuHidden; }
      set
      {
        _isNavigationMenuHidden = value;
      }
    }

    /// <summary>
    /// Reads the form manager's current count on every get. The UI only learns of changes when
    /// HandleTaskCountMessage raises a property change for this property.
    /// </summary>
    public string TaskCountText
    {
      get { return FormatTaskCounter(Mvx.IoCProvider.Resolve<IFormManager>().TaskCount); }
    }

    /// <summary>
    /// Any count above 99 returns the overflow text. Otherwise the count is formatted with the "N0"
    /// pattern (no decimals) in the culture from ICultureInfoUtil, so 42 becomes "42".
    /// </summary>
    public string FormatTaskCounter(int taskCount)
    {
      if (taskCount > 99)
      {
        return TaskCountOverflow;
      }
      return taskCount.ToString("N0", Mvx.IoCProvider.Resolve<ICultureInfoUtil>().GetCultureInfo());
    }

    /// <summary>
    /// False for a count of zero or below, so the badge hides when there are no tasks.
    /// </summary>
    public bool ShouldShowTaskCount => Mvx.IoCProvider.Resolve<IFormManager>().TaskCount > 0;

    /// <summary>
    /// Drives both LogOutText and the branch taken by LogoutCommand. Derived classes can redefine
    /// what counts as logged in.
    /// </summary>
    public virtual bool IsLoggedIn => IsRepoLoggedIn || IsFormLoggedIn;

    /// <summary>
    /// A PA setup counts as a forms login even when IsFormLoggedIn is false.
    /// </summary>
    public bool IsFormLoggedIn => Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormLoggedIn || Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA;

    public bool IsRepoLoggedIn => Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn;

    /// <summary>
    /// Menu labels. The constructor fills most of them from Strings; ShowOfflineText,
    /// ShowOfflineFormText and ShowInformationText are not all set there.
    /// </summary>
    public string ShowBrowserText { get; set; }
    public string ShowFormsText { get; set; }
    public string ShowLibraryText { get; set; }
    public string ShowSearchText { get; set; }
    public string ShowUploadsText { get; set; }
    public string ShowStarredText { get; set; }
    public string ShowRecentText { get; set; }
    public string ShowHelpText { get; set; }
    public string ShowInformationText { get; set; }
    public string ShowTeamText { get; set; }
    public string ShowOfflineText { get; set; }
    public string ShowOfflineFormText { get; set; }
    public string SettingsText { get; set; }
    /// <summary>
    /// The text is computed from IsLoggedIn on each read, and the empty setter discards any
    /// assigned value.
    /// </summary>
    public string LogOutText
    {
      get { return IsLoggedIn ? Strings.UI_LOG_OUT_CAP : Strings.UI_LOG_IN; }
      set { }
    }
    public string ShowMapText { get; set; }

    /// <summary>
    /// UpdateMenuHighlight only ever sets one of these flags to true, chosen by StackType. Nothing
    /// in this class resets any of them to false.
    /// </summary>
    public bool IsBrowserHighlighted { get; set; }
    public bool IsFormsHighlighted { get; set; }
    public bool IsDraftsHighlighted { get; set; }
    public bool IsLibraryHighlighted { get; set; }
    public bool IsSearchHighlighted { get; set; }
    public bool IsUploadsHighlighted { get; set; }
    public bool IsStarredHighlighted { get; set; }
    public bool IsRecentHighlighted { get; set; }
    public bool IsHelpHighlighted { get; set; }
    public bool IsSettingHighlighted { get; set; }
    public bool IsTeamHighlighted { get; set; }
    public bool IsLogOutHighlighted { get; set; }
    public bool IsOfflineHighlighted { get; set; }
    public bool IsTasksHighlighted { get; set; }
    public bool IsHistoryHighlighted { get; set; }
    public bool IsOfflineFilesHighlighted { get; set; }
    public bool IsOfflineFormsHighlighted { get; set; }
    public bool IsOfflineProcessesHighlighted { get; set; }
    public bool IsMapHighlighted { get; set; }

    /// <summary>
    /// Every read of a command property builds a new MvxCommand. Each MenuItem built in
    /// UpdateMenuItems therefore holds its own command instance. Typed commands receive the tapped
    /// MenuItemPosition, which may be null.
    /// </summary>
    public ICommand ShowTasksCommand => new MvxCommand<MenuItemPosition>(ShowTasks);

    public ICommand ShowSharedCommand => new MvxCommand<MenuItemPosition>(ShowShared);

    public ICommand ShowHistoryCommand => new MvxCommand<MenuItemPosition>(ShowHistory);

    public ICommand ShowBrowserCommand => new MvxCommand<MenuItemPosition>(ShowBrowser);

    public ICommand ShowFormsCommand => new MvxCommand<MenuItemPosition>(ShowForms);

    public ICommand ShowDraftsCommand => new MvxCommand<MenuItemPosition>(ShowDrafts);

    public ICommand ShowLibraryCommand => new MvxCommand<MenuItemPosition>(ShowLibrary);

    /// <summary>
    /// Takes no parameter and runs ShowSearch, which does nothing unless a derived class overrides
    /// it.
    /// </summary>
    public ICommand ShowSearchCommand => new MvxCommand(ShowSearch);

    public ICommand ShowUploadsCommand => new MvxCommand<MenuItemPosition>(ShowUploads);

    public ICommand ShowStarredCommand => new MvxCommand<MenuItemPosition>(ShowStarred);

    public ICommand ShowRecentCommand => new MvxCommand<MenuItemPosition>(ShowRecent);

    public ICommand ShowOfflineCommand => new MvxCommand<MenuItemPosition>(ShowOffline);

    /// <summary>
    /// Opens the offline process list with a default parameter. Unlike the Show methods it skips
    /// the highlight check and the ViewModelDidDisappear hook.
    /// </summary>
    public ICommand NewInstanceCommand => new MvxCommand(() => this.NavigatePublic<OfflineFormListingViewModel, OfflineFormListingViewModel.Parameter>(new OfflineFormListingViewModel.Parameter()));

    public ICommand ShowOfflineFilesCommand => new MvxCommand<MenuItemPosition>(ShowOfflineFiles);

    public ICommand ShowHelpCommand => new MvxCommand(ShowHelp);

    public ICommand ShowSettingCommand => new MvxCommand(ShowSetting);

    public ICommand ShowTeamCommand => new MvxCommand<MenuItemPosition>(ShowTeam);

    /// <summary>
    /// Three outcomes. If logged in, DoLogout shows the logout confirmation. If not logged in and
    /// the last network attempt failed, only ClearContentViewMessage is published. Otherwise a
    /// LogoutMessage carrying the repository id (the GUID, or the name when the GUID is null) is
    /// published first, followed by ClearContentViewMessage.
    /// </summary>
    public ICommand LogoutCommand => new MvxCommand(() =>
                                                {
                                                  if (IsLoggedIn)
                                                  {
                                                    DoLogout();
                                                  }
                                                  else if (ContextManager.JustNetworkFailed)
                                                  {
                                                    Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new ClearContentViewMessage(this));
                                                  }
                                                  else
                                                  {
                                                    Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new LogoutMessage(this) { RepoId = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoGUID ?? Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName });
                                                    Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new ClearContentViewMessage(this));
                                                  }
                                                });

    /// <summary>
    /// Runs the item's own command with a null parameter, so the target Show method falls back to
    /// its default coordinates. For example, ShowForms becomes (-1, -1), and ShowTasks becomes (0,
    /// 0).
    /// </summary>
    public ICommand EntrySelectedCommand => new MvxCommand<MenuItem>((MenuItem item) =>
                                          {
                                            item.Command.Execute(null);
                                          });

    public ICommand ShowOfflineFormsCommand => new MvxCommand<MenuItemPosition>(ShowOfflineForms);

    public ICommand ShowOfflineProcessesCommand => new MvxCommand<MenuItemPosition>(ShowOfflineProcesses);

    public ICommand ShowMapCommand => new MvxCommand<MenuItemPosition>(ShowMapDocuments);

    public ICommand ShowRecycleBinCommand => new MvxCommand<MenuItemPosition>(ShowRecycleBin);

    public ICommand ShowCustomSearchLandingCommand => new MvxCommand<MenuItemPosition>(ShowCustomSearchLanding);

    /// <summary>
    /// Attached as the Command of every repository header, so tapping a repository header opens the
    /// repository picker.
    /// </summary>
    public ICommand ShowRepoListInDialogCommand => new MvxCommand(ShowRepoListInDialog);

    /// <summary>
    /// UpdateMenuItems replaces this with a new dictionary on every call. Anyone holding the
    /// previous instance keeps the old entries.
    /// </summary>
    public Dictionary<MenuHeaderItem, List<MenuItem>> MenuItems { get; set; }

    /// <summary>
    /// The navigation service is optional and goes to the base class. Because the handler attached
    /// to the offline form manager's event holds a reference to this instance, Dispose must run to
    /// detach it.
    /// </summary>
    public HomeViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
    {
      ShowBrowserText = Strings.UI_ALL_FILES;
      ShowFormsText = Strings.UI_FORMS;
      ShowLibraryText = Strings.UI_LIBRARY;
      ShowSearchText = Strings.UI_SEARCH;
      ShowHelpText = Strings.UI_HELP;
      ShowInformationText = Strings.UI_INFORMATION;
      ShowUploadsText = Strings.UI_RECENT_UPLOADS;
      ShowTeamText = Strings.UI_TEAM_TASKS;
      ShowRecentText = Strings.UI_RECENT_TITLE;
      ShowStarredText = Strings.UI_STARRED_TITLE;
      SettingsText = Strings.UI_SETTINGS;
      ShowMapText = Strings.UI_MAP;

      // Each TaskCountMessage refreshes the task badge text, its visibility and the menu
      // indicators.
      TaskCountToken = Messenger.Subscribe<TaskCountMessage>(HandleTaskCountMessage);

      // Offline count changes arrive through this event instead of the messenger. Dispose removes
      // the same handler.
      Mvx.IoCProvider.Resolve<IOfflineFormManager>().OfflineCountsUpdated += OfflineTaskCountUpdated;
    }

    /// <summary>
    /// When this is the first content view model, Back asks to log out instead of navigating back.
    /// Repository switches mark the new screen as first by setting IsFirst on its parameter.
    /// </summary>
    public override void Back()
    {
      if (IsFirstContentViewModel)
      {
        DoLogout();
      }
      else
      {
        base.Back();
      }
    }

    /// <summary>
    /// The base class processes the parameter first, then the menu is built, so UpdateMenuItems
    /// works with whatever state the base has set from p.
    /// </summary>
    public override void OldInit(ContentViewModelParameter p)
    {
      base.OldInit(p);
      UpdateMenuItems();
    }

    /// <summary>
    /// Detaches the event handler and both messenger subscriptions before calling the base Dispose.
    /// The CloseOfflineLoginViewMessage token is cleared so a second Dispose skips it.
    /// </summary>
    public override void Dispose()
    {
      Mvx.IoCProvider.Resolve<IOfflineFormManager>().OfflineCountsUpdated -= OfflineTaskCountUpdated;

      if (TaskCountToken != null)
        Messenger.Unsubscribe<TaskCountMessage>(TaskCountToken);

      if (_closeOfflineLoginViewMessageToken != null)
      {
        Messenger.Unsubscribe<CloseOfflineLoginViewMessage>(_closeOfflineLoginViewMessageToken);
        _closeOfflineLoginViewMessageToken = null;
      }
      base.Dispose();
    }

    /// <summary>
    /// Logged out, the menu is fixed at three groups: forms 0 with 4 children, repository 1 with 7,
    /// and offline 2 with 3. Logged in, it builds one forms group per selected form server, then
    /// the repository headers, then one offline group. Child counts there depend on version and
    /// add-on flags, and child indices are always contiguous from 0.
    /// </summary>
    public void UpdateMenuItems()
    {
      // Sets the Is*Highlighted flag for the current StackType before the menu is rebuilt.
      UpdateMenuHighlight();
      var groupId = 0;

      // A new dictionary each time; the old one is dropped, not cleared.
      MenuItems = new Dictionary<MenuHeaderItem, List<MenuItem>>();

      //if not logged in, only show the forms and offline section
      if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedIn)
      {
        //Forms
        var headerItem = new MenuHeaderItem()
        {
          Type = MenuHeaderType.Form,
          Title = Strings.UI_FORMS
        };

        // The task badge number is read once here. Later changes reach it through
        // UpdateIndicators, which relies on Tasks being the first item of the forms list.
        MenuItems.Add(headerItem, new List<MenuItem>()
        {
          new MenuItem(new MenuItemPosition(groupId, 0), Strings.UI_PENDING_TASKS, ShowTasksCommand, HighlightedPosition) { StackType = ViewModelStackType.Tasks, IndicationNumber = Mvx.IoCProvider.Resolve<IFormManager>().TaskCount , HeaderItem = headerItem, ViewModel = this},
          new MenuItem(new MenuItemPosition(groupId, 1), ShowTeamText, ShowTeamCommand, HighlightedPosition)  { StackType = ViewModelStackType.Team, HeaderItem = headerItem, ViewModel = this},
          new MenuItem(new MenuItemPosition(groupId, 2), Strings.UI_ALL_BP, ShowFormsCommand, HighlightedPosition)  { StackType = ViewModelStackType.Forms, HeaderItem = headerItem, ViewModel = this},
          new MenuItem(new MenuItemPosition(groupId, 3), Strings.UI_HISTORY, ShowHistoryCommand, HighlightedPosition)  { StackType = ViewModelStackType.History, HeaderItem = headerItem, ViewModel = this},
        });
        groupId++;

        //Repo
        headerItem = new MenuHeaderItem()
        {
          Type = MenuHeaderType.Repository,
          Title = Strings.UI_REPOSITORY
        };

        // Every repository entry appears in the logged-out layout, without the add-on or version
        // checks used in the logged-in branch.
        MenuItems.Add(headerItem, new List<MenuItem>()
        {
          new MenuItem(new MenuItemPosition(groupId, 0), Strings.UI_ALL_FILES, ShowBrowserCommand, HighlightedPosition)  { StackType = ViewModelStackType.Browser, HeaderItem = headerItem, ViewModel = this},
          new MenuItem(new MenuItemPosition(groupId, 1), ShowStarredText, ShowStarredCommand, HighlightedPosition)  { StackType = ViewModelStackType.Starred, HeaderItem = headerItem, ViewModel = this},
          new MenuItem(new MenuItemPosition(groupId, 2), ShowRecentText, ShowRecentCommand, HighlightedPosition)  { StackType = ViewModelStackType.Recent, HeaderItem = headerItem, ViewModel = this},
          new MenuItem(new MenuItemPosition(groupId, 3), Strings.UI_RECENT_UPLOADS, ShowUploadsCommand, HighlightedPosition)  { StackType = ViewModelStackType.Upload, HeaderItem = headerItem, ViewModel = this},
          new MenuItem(new MenuItemPosition(groupId, 4), Strings.UI_MAP, ShowMapCommand, HighlightedPosition)  { StackType = ViewModelStackType.Map, HeaderItem = headerItem, ViewModel = this},
          new MenuItem(new MenuItemPosition(groupId, 5), Strings.UI_RECYCLE_BIN, ShowRecycleBinCommand, HighlightedPosition)  { StackType = ViewModelStackType.RecycleBin, HeaderItem = headerItem, ViewModel = this},
          new MenuItem(new MenuItemPosition(groupId, 6), Strings.UI_HOME, ShowCustomSearchLandingCommand, HighlightedPosition)  { StackType = ViewModelStackType.CustomSearchLanding, HeaderItem = headerItem, ViewModel = this}
        });
        groupId++;

        //Offline
        headerItem = new MenuHeaderItem()
        {
          Type = MenuHeaderType.LocalFiles,
          Title = Strings.UI_OFFLINE_COPIES
        };

        // The offline Tasks entry carries the offline task count and shows an error indicator when
        // at least one offline instance has an error.
        MenuItems.Add(headerItem, new List<MenuItem>()
        {
          new MenuItem(new MenuItemPosition(groupId, 0), Strings.UI_TASKS, ShowOfflineFormsCommand, HighlightedPosition)  { StackType = ViewModelStackType.OfflineForms, IndicationNumber = Mvx.IoCProvider.Resolve<IOfflineFormManager>().OfflineTaskCount, ShouldShowErrorIndicator = Mvx.IoCProvider.Resolve<IOfflineFormManager>().OfflineErrorInstanceCount > 0, HeaderItem = headerItem, ViewModel = this},
          new MenuItem(new MenuItemPosition(groupId, 1), Strings.UI_ALL_BP, ShowOfflineProcessesCommand, HighlightedPosition)  { StackType = ViewModelStackType.OfflineProcesses, HeaderItem = headerItem, ViewModel = this},
          new MenuItem(new MenuItemPosition(groupId, 2), Strings.UI_DOCUMENTS, ShowOfflineFilesCommand, HighlightedPosition)  { StackType = ViewModelStackType.OfflineFiles, HeaderItem = headerItem, ViewModel = this}
        });

        // The early return skips UpdateHighlightedPosition, so these items keep the
        // HighlightedPosition snapshot taken when each item was built.
        return;
      }

      // if the fork version is pa, insert a form server entry to selected form servers, because PA version does not connect to portal
      if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
      {
        // Overwrites the shared server context's form server list with a single entry on every
        // rebuild. This makes the loop below produce exactly one forms group, titled from that
        // entry.
        Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedFormServers = new List<FormServer>()
        {
          new FormServer()
          {
            Name = Strings.UI_FORMS
          }
        };
      }

      // display form related items unless we are connecting to a cloud and have not signed in to forms yet
      if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormLoggedIn || !Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud || Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
      {
        // Forms
        foreach (FormServer formServer in Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedFormServers)
        {
          // The loop runs only when the user is form-logged-in, not connecting to cloud, or in PA
          // mode. Otherwise no forms groups are built, and the repository and offline groups start
          // counting from groupId 0.
          var headerItem = new MenuHeaderItem()
          {
            Type = MenuHeaderType.Form,
            Title = formServer.DisplayName,
            IndicationNumber = 0,
            IsForms = true,
            FormServer = formServer.DisplayName
          };

          // Tasks is always child 0 of every forms group, which is what UpdateIndicators depends
          // on when it takes the first item of the forms list.
          var items = new List<MenuItem> ()
          {
            new MenuItem(new MenuItemPosition(groupId, 0), Strings.UI_PENDING_TASKS, ShowTasksCommand, HighlightedPosition)  { StackType = ViewModelStackType.Tasks, IndicationNumber = Mvx.IoCProvider.Resolve<IFormManager>().TaskCount, HeaderItem = headerItem, ViewModel = this}
          };

          // The version flags are read again on each server iteration but hold the same settings
          // for every server.
          var isForms100OrUp = Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormsVersion100AndUp;
          var isForms103OrUp = Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormsVersion103AndUp;
          var isWS921OrUp = Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion921AndUp;
          // The Team entry needs both the Forms 10.0 flag and the WS 9.2.1 flag, or PA mode. Its
          // child index comes from items.Count, so it becomes 1 when present.
          if ((isForms100OrUp && isWS921OrUp) || Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
          {
            items.Add(new MenuItem (new MenuItemPosition (groupId, items.Count), ShowTeamText, ShowTeamCommand, HighlightedPosition)  { StackType = ViewModelStackType.Team, HeaderItem = headerItem, ViewModel = this});
          }
          // Without Team, all processes is child 1; with Team, it is child 2.
          items.Add(new MenuItem (new MenuItemPosition (groupId, items.Count), Strings.UI_ALL_BP, ShowFormsCommand, HighlightedPosition)  { StackType = ViewModelStackType.Forms, HeaderItem = headerItem, ViewModel = this});

          // History is added only below Forms 10.3 and outside PA. For example, Forms 10.0 with WS
          // 9.2.1 gives Tasks 0, Team 1, all processes 2 and History 3.
          if (!isForms103OrUp && !Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
          {
            items.Add(new MenuItem (new MenuItemPosition (groupId, items.Count), Strings.UI_HISTORY, ShowHistoryCommand, HighlightedPosition)  { StackType = ViewModelStackType.History, HeaderItem = headerItem, ViewModel = this});
          }

          MenuItems.Add(headerItem, items);
          // One group index per form server, so two servers occupy groups 0 and 1.
          groupId++;
        }
      }

      //Repo
      foreach (var repositoryName in Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedRepositories)
      {
        // For the logged-in repository, the header shows the root entry's name; other repositories
        // show their raw name. The Repository field always keeps the raw name. groupId is not
        // advanced inside this loop, so every repository header shares the same group index.
        var headerItem = new MenuHeaderItem()
        {
          Type = MenuHeaderType.Repository,
          Title = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn && Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName == repositoryName
            ? Mvx.IoCProvider.Resolve<IContextManager>().RootEntry.Entity.Name
            : repositoryName,
          Repository = repositoryName,
          Command = ShowRepoListInDialogCommand
        };

        // With the landing page enabled, Home is child 0 and All Files child 1; otherwise All
        // Files is child 0.
        if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsLandingPageEnabled)
        {
          MenuItems.Add(headerItem, new List<MenuItem>()
            {
            new MenuItem(new MenuItemPosition(groupId, 0), Strings.UI_HOME, ShowCustomSearchLandingCommand, HighlightedPosition)  { StackType = ViewModelStackType.CustomSearchLanding, HeaderItem = headerItem, ViewModel = this },
            new MenuItem(new MenuItemPosition(groupId, 1), Strings.UI_ALL_FILES, ShowBrowserCommand, HighlightedPosition)  { StackType = ViewModelStackType.Browser, HeaderItem = headerItem, ViewModel = this}
            });
        }
        else
        {
          MenuItems.Add(headerItem, new List<MenuItem>()
            {
              new MenuItem(new MenuItemPosition(groupId, 0), Strings.UI_ALL_FILES, ShowBrowserCommand, HighlightedPosition)  { StackType = ViewModelStackType.Browser, HeaderItem = headerItem, ViewModel = this}
            });
        }

        // The list just stored in the dictionary is fetched back so the optional entries below
        // append to it with contiguous child indices.
        var items = MenuItems[headerItem];
        var demoMode = Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsDemoMode;
        // Starred and Recent depend on add-on flags, while Recent Uploads is always added. For
        // example, with the landing page and Starred only, the list is Home 0, All Files 1,
        // Starred 2, Uploads 3.
        if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonHasStarredFeature)
        {
          items.Add(new MenuItem(new MenuItemPosition(groupId, items.Count), ShowStarredText, ShowStarredCommand, HighlightedPosition)  { StackType = ViewModelStackType.Starred, HeaderItem = headerItem, ViewModel = this});
        }

        if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonHasRecentFeature)
        {
          items.Add(new MenuItem(new MenuItemPosition(groupId, items.Count), ShowRecentText, ShowRecentCommand, HighlightedPosition)  { StackType = ViewModelStackType.Recent, HeaderItem = headerItem, ViewModel = this});
        }
        items.Add(new MenuItem(new MenuItemPosition(groupId, items.Count), Strings.UI_RECENT_UPLOADS, ShowUploadsCommand, HighlightedPosition)  { StackType = ViewModelStackType.Upload, HeaderItem = headerItem, ViewModel = this});

        // Map needs geolocation support in both the add-on and the server. After that, a login
        // type other than on-premises always qualifies, and an on-premises login also needs
        // CanShowMapControl.
        if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportGeoLocation && Mvx.IoCProvider.Resolve<IUserSettingsManager>().ServerSupportGeoLocation)
        {
          if (Mvx.IoCProvider.Resolve<ILoginProfileManager>().LastLoginProfile.LoginType != LoginType.OnPremises || (Mvx.IoCProvider.Resolve<IUserSettingsManager>().CanShowMapControl && (Mvx.IoCProvider.Resolve<ILoginProfileManager>().LastLoginProfile.LoginType == LoginType.OnPremises)))
          {
            items.Add(new MenuItem(new MenuItemPosition(groupId, items.Count), Strings.UI_MAP, ShowMapCommand, HighlightedPosition)  { StackType = ViewModelStackType.Map, HeaderItem = headerItem, ViewModel = this});
          }
        }

        // Recycle Bin depends only on the WS 10.3.2 flag.
        if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1032AndUp)
        {
          items.Add(new MenuItem(new MenuItemPosition(groupId, items.Count), Strings.UI_RECYCLE_BIN, ShowRecycleBinCommand, HighlightedPosition)  { StackType = ViewModelStackType.RecycleBin, HeaderItem = headerItem, ViewModel = this});
        }
        
        // The Shared entry depends on file sharing being enabled.
        if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFileShareEnabled)
        {
          items.Add(new MenuItem(new MenuItemPosition(groupId, items.Count), Strings.UI_SHARED_TITLE, ShowSharedCommand, HighlightedPosition)  { StackType = ViewModelStackType.Shared, HeaderItem = headerItem, ViewModel = this});
        }
      }

      //Offline

      groupId++;
      // groupId was advanced once after all repository headers, so the offline group index is the
      // number of forms groups plus one. For example, with two form servers, forms are groups 0
      // and 1, repositories group 2 and offline group 3.
      var header = new MenuHeaderItem()
      {
        Type = MenuHeaderType.LocalFiles,
        Title = Strings.UI_OFFLINE_COPIES
      };

      // Create offline items
      var offlineItems = new List<MenuItem>();
      // Running child index for the offline group, so entries stay contiguous whichever ones are
      // added.
      var groupPosition = 0;
      // PA mode omits the offline Tasks and processes entries, so Documents becomes child 0
      // instead of child 2.
      if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
      {
        offlineItems.Add(new MenuItem(new MenuItemPosition(groupId, groupPosition), Strings.UI_TASKS, ShowOfflineFormsCommand, HighlightedPosition) { StackType = ViewModelStackType.OfflineForms, IndicationNumber = Mvx.IoCProvider.Resolve<IOfflineFormManager>().OfflineTaskCount, HeaderItem = header, ShouldShowErrorIndicator = Mvx.IoCProvider.Resolve<IOfflineFormManager>().OfflineErrorInstanceCount > 0, ViewModel = this });
        groupPosition++;
        offlineItems.Add(new MenuItem(new MenuItemPosition(groupId, groupPosition), Strings.UI_ALL_BP, ShowOfflineProcessesCommand, HighlightedPosition) { StackType = ViewModelStackType.OfflineProcesses, HeaderItem = header, ViewModel = this });
        groupPosition++;
      }
      offlineItems.Add(new MenuItem(new MenuItemPosition(groupId, groupPosition), Strings.UI_DOCUMENTS, ShowOfflineFilesCommand, HighlightedPosition) { StackType = ViewModelStackType.OfflineFiles, HeaderItem = header, ViewModel = this });

      MenuItems.Add(header, offlineItems);

      // Runs after every group exists, so the search for the current StackType covers the whole
      // menu.
      UpdateHighlightedPosition();
    }

    /// <summary>
    /// Only stack types listed in the switch set a flag; others such as Starred, Recent or
    /// RecycleBin leave every flag unchanged.
    /// </summary>
    protected void UpdateMenuHighlight()
    {
      switch (StackType)
      {
        case ViewModelStackType.Browser:
          IsBrowserHighlighted = true;
          break;
        case ViewModelStackType.Forms:
          IsFormsHighlighted = true;
          break;
        case ViewModelStackType.Library:
          IsLibraryHighlighted = true;
          break;
        case ViewModelStackType.Upload:
          IsUploadsHighlighted = true;
          break;
        case ViewModelStackType.Setting:
          IsSettingHighlighted = true;
          break;
        case ViewModelStackType.Help:
          IsHelpHighlighted = true;
          break;
        case ViewModelStackType.Drafts:
          IsDraftsHighlighted = true;
          break;
        case ViewModelStackType.Tasks:
          IsTasksHighlighted = true;
          break;
        case ViewModelStackType.History:
          IsHistoryHighlighted = true;
          break;
        case ViewModelStackType.Team:
          IsTeamHighlighted = true;
          break;
        case ViewModelStackType.OfflineFiles:
          IsOfflineFilesHighlighted = true;
          break;
        case ViewModelStackType.OfflineForms:
          IsOfflineFormsHighlighted = true;
          break;
        case ViewModelStackType.OfflineProcesses:
          IsOfflineProcessesHighlighted = true;
          break;
        case ViewModelStackType.Map:
          IsMapHighlighted = true;
          break;
      }
    }

    /// <summary>
    /// A null position becomes (0, 0) here, unlike most Show methods, which use (-1, -1).
    /// ShowBrowser's redirect with a null position therefore targets the first child of group 0,
    /// which is the Tasks entry whenever a forms group exists.
    /// </summary>
    protected virtual void ShowTasks(MenuItemPosition position)
    {
      int groupId = position == null ? 0 : position.GroupId;
      int childId = position == null ? 0 : position.ChildId;

      // Tapping the entry that is already highlighted only closes the menu, without navigating
      // again.
      if (HighlightedGroupId == groupId && HighlightedChildId == childId)
      {
        OnCloseMenu();
        return;
      }

      var p = new TaskListingViewModelParameter()
      {
        StackType = ViewModelStackType.Tasks,
        HighlightedGroupId = groupId,
        HighlightedChildId = childId
      };

      // Navigates by Type rather than by generic arguments. The hook runs after the navigation
      // call returns.
      this.NavigatePublicWithTypeCast(typeof(TaskListingViewModel), p);

      ViewModelDidDisappear();
    }

    /// <summary>
    /// Like ShowTasks, a null position defaults to (0, 0) rather than (-1, -1).
    /// </summary>
    protected virtual void ShowShared(MenuItemPosition position)
    {
      int groupId = position == null ? 0 : position.GroupId;
      int childId = position == null ? 0 : position.ChildId;

      if (HighlightedGroupId == groupId && HighlightedChildId == childId)
      {
        OnCloseMenu();
        return;
      }

      var p = new SharedListingViewModelParameter()
      {
        StackType = ViewModelStackType.Shared,
        HighlightedGroupId = groupId,
        HighlightedChildId = childId
      };

      this.NavigatePublic<SharedListingViewModel, SharedListingViewModelParameter>(p);

      ViewModelDidDisappear();
    }

    /// <summary>
    /// A null position gives (-1, -1), the same coordinates ShowSetting uses. So if Settings is the
    /// current screen, a null-position call here only closes the menu.
    /// </summary>
    protected virtual void ShowHistory(MenuItemPosition position)
    {
      int groupId = position == null ? -1 : position.GroupId;
      int childId = position == null ? -1 : position.ChildId;

      if (HighlightedGroupId == groupId && HighlightedChildId == childId)
      {
        OnCloseMenu();
        return;
      }

      var p = new ContentViewModelParameter()
      {
        StackType = ViewModelStackType.History,
        HighlightedGroupId = groupId,
        HighlightedChildId = childId
      };

      this.NavigatePublic<MainInstanceListingViewModel, ContentViewModelParameter>(p);

      ViewModelDidDisappear();
    }

    /// <summary>
    /// With a forms login but no repository login there is nothing to browse, so the call is
    /// redirected to the task list with a null position.
    /// </summary>
    protected virtual void ShowBrowser(MenuItemPosition position)
    {
      // can't browse repo if we are offline
      if (!IsRepoLoggedIn && IsFormLoggedIn)
      {
        ShowTasksCommand.Execute(null);
        return;
      }

      int groupId = position == null ? -1 : position.GroupId;
      int childId = position == null ? -1 : position.ChildId;

      if (HighlightedGroupId == groupId && HighlightedChildId == childId)
      {
        OnCloseMenu();
        return;
      }
      // The highlight coordinates travel in the context object instead of a parameter class.
      // OpenEntry reports the target view model type and parameter through the callback, which
      // then navigates and runs the hook.
      var context = Context.DefaultContext;
      context.HighlightGroupId = groupId;
      context.HighlightChildId = childId;
      OpenEntryOperation.OpenEntry(Mvx.IoCProvider.Resolve<IContextManager>().RootEntry, context, false, (type, parameter) => {
        this.NavigatePublicWithTypeCast(type, parameter);
        ViewModelDidDisappear();
      }, true, true, false);
    }

    /// <summary>
    /// Opens the process list with the tapped coordinates, or (-1, -1) when the position is null.
    /// </summary>
    protected virtual void ShowForms(MenuItemPosition position)
    {
      int groupId = position == null ? -1 : position.GroupId;
      int childId = position == null ? -1 : position.ChildId;

      if (HighlightedGroupId == groupId && HighlightedChildId == childId)
      {
        OnCloseMenu();
        return;
      }

      var p = new FormListingViewModelParameter()
      {
        StackType = ViewModelStackType.Forms,
        HighlightedGroupId = groupId,
        HighlightedChildId = childId
      };

      this.NavigatePublic<FormListingViewModel, FormListingViewModelParameter>(p);

      ViewModelDidDisappear();
    }

    /// <summary>
    /// Same pattern as ShowForms, targeting the drafts listing with StackType Drafts.
    /// </summary>
    protected virtual void ShowDrafts(MenuItemPosition position)
    {
      int groupId = position == null ? -1 : position.GroupId;
      int childId = position == null ? -1 : position.ChildId;

      if (HighlightedGroupId == groupId && HighlightedChildId == childId)
      {
        OnCloseMenu();
        return;
      }

      var p = new ContentViewModelParameter()
      {
        StackType = ViewModelStackType.Drafts,
        HighlightedGroupId = groupId,
        HighlightedChildId = childId
      };

      this.NavigatePublic<DraftListingViewModel, ContentViewModelParameter>(p);

      ViewModelDidDisappear();
    }

    /// <summary>
    /// Same pattern, targeting the team task listing with StackType Team.
    /// </summary>
    protected virtual void ShowTeam(MenuItemPosition position)
    {
      int groupId = position == null ? -1 : position.GroupId;
      int childId = position == null ? -1 : position.ChildId;

      if (HighlightedGroupId == groupId && HighlightedChildId == childId)
      {
        OnCloseMenu();
        return;
      }

      var p = new ContentViewModelParameter()
      {
        StackType = ViewModelStackType.Team,
        HighlightedGroupId = groupId,
        HighlightedChildId = childId
      };

      this.NavigatePublic<TeamListingViewModel, ContentViewModelParameter>(p);

      ViewModelDidDisappear();
    }

    /// <summary>
    /// Same pattern, targeting the library list with StackType Library.
    /// </summary>
    protected virtual void ShowLibrary(MenuItemPosition position)
    {
      int groupId = position == null ? -1 : position.GroupId;
      int childId = position == null ? -1 : position.ChildId;

      if (HighlightedGroupId == groupId && HighlightedChildId == childId)
      {
        OnCloseMenu();
        return;
      }

      var p = new ContentViewModelParameter()
      {
        StackType = ViewModelStackType.Library,
        HighlightedGroupId = groupId,
        HighlightedChildId = childId
      };

      this.NavigatePublic<LibraryListViewModel, ContentViewModelParameter>(p);

      ViewModelDidDisappear();
    }

    /// <summary>
    /// Empty here, so ShowSearchCommand has no effect unless a derived class overrides this method.
    /// </summary>
    protected virtual void ShowSearch()
    {
    }

    protected virtual void ShowUploads(MenuItemPosition position)
    {
      int groupId = position == null ? -1 : position.GroupId;
      int childId = position == null ? -1 : position.ChildId;

      if (HighlightedGroupId == groupId && HighlightedChildId == childId)
      {
        OnCloseMenu();
        return;
      }
      // The first page of the uploads listing is requested before navigating. The same listing ID
      // goes into the parameter, so the target view model refers to this listing.
      Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<UploadListing>(UploadListing.GetListingID(), true, false, null, SortType.Name_Asc_Repo).DownloadPage(0);

      var p = new EntryListingViewModelParameter()
      {
        ListingID = UploadListing.GetListingID(),
        ShowDocument = true,
        StackType = ViewModelStackType.Upload,
        HighlightedGroupId = groupId,
        HighlightedChildId = childId
      };

      this.NavigatePublic<UploadListingViewModel, EntryListingViewModelParameter>(p);

      ViewModelDidDisappear();
    }

    protected virtual void ShowRecent(MenuItemPosition position)
    {
      int groupId = position == null ? -1 : position.GroupId;
      int childId = position == null ? -1 : position.ChildId;

      if (HighlightedGroupId == groupId && HighlightedChildId == childId)
      {
        OnCloseMenu();
        return;
      }
      // Same pre-download as ShowUploads, with folders hidden in the listing parameter.
      Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<RecentListing>(RecentListing.ListingId, true, false, null, SortType.Name_Asc_Repo).DownloadPage(0);

      var p = new EntryListingViewModelParameter()
      {
        ListingID = RecentListing.ListingId,
        ShowDocument = true,
        ShowFolder = false,
        StackType = ViewModelStackType.Recent,
        HighlightedGroupId = groupId,
        HighlightedChildId = childId
      };
      this.NavigatePublic<RecentListingViewModel, EntryListingViewModelParameter>(p);

      ViewModelDidDisappear();
    }

    protected virtual void ShowStarred(MenuItemPosition position)
    {
      int groupId = position == null ? -1 : position.GroupId;
      int childId = position == null ? -1 : position.ChildId;

      if (HighlightedGroupId == groupId && HighlightedChildId == childId)
      {
        OnCloseMenu();
        return;
      }
      // The pre-download passes true as the third GetListing argument where uploads and recent
      // pass false, and the parameter shows folders as well as documents.
      Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<StarredListing>(StarredListing.ListingId, true, true, null, SortType.Name_Asc_Repo).DownloadPage(0);

      var p = new EntryListingViewModelParameter()
      {
        ListingID = StarredListing.ListingId,
        ShowDocument = true,
        ShowFolder = true,
        StackType = ViewModelStackType.Starred,
        HighlightedGroupId = groupId,
        HighlightedChildId = childId
      };
      this.NavigatePublic<StarredListingViewModel, EntryListingViewModelParameter>(p);

      ViewModelDidDisappear();
    }

    /// <summary>
    /// async void, so callers fire and forget it; the highlight check runs synchronously before the
    /// first await. CanShowMapControl is read only after the license check completes. The hook runs
    /// whether the map opened or the error was shown.
    /// </summary>
    protected virtual async void ShowMapDocuments(MenuItemPosition position)
    {
      int groupId = position == null ? -1 : position.GroupId;
      int childId = position == null ? -1 : position.ChildId;

      if (HighlightedGroupId == groupId && HighlightedChildId == childId)
      {
        OnCloseMenu();
        return;
      }

      var p = new EntryListingViewModelParameter()
      {
        ShowDocument = true,
        StackType = ViewModelStackType.Map,
        HighlightedGroupId = groupId,
        HighlightedChildId = childId
      };

      await Mvx.IoCProvider.Resolve<IEsriUtil>().IsValidEsriLicense();

      if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().CanShowMapControl)
      {
        // The current search playground is cleared before the map listing opens.
        Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground = null;

        this.NavigatePublic<MapListingViewModel, EntryListingViewModelParameter>(p);
      }
      else
      {
        ShowError(Strings.MSG_ERROR_MAP_API_NOT_SET, null);
      }

      ViewModelDidDisappear();
    }

    protected virtual void ShowRecycleBin(MenuItemPosition position)
    {
      int groupId = position == null ? -1 : position.GroupId;
      int childId = position == null ? -1 : position.ChildId;

      if (HighlightedGroupId == groupId && HighlightedChildId == childId)
      {
        OnCloseMenu();
        return;
      }

      // Unlike uploads, recent and starred, no page is requested before navigating.
      var p = new EntryListingViewModelParameter()
      {
        ListingID = RecycleBinListing.ListingId,
        ShowDocument = true,
        ShowFolder = true,
        StackType = ViewModelStackType.RecycleBin,
        HighlightedGroupId = groupId,
        HighlightedChildId = childId
      };
      this.NavigatePublic<RecycleBinListingViewModel, EntryListingViewModelParameter>(p);

      ViewModelDidDisappear();
    }

    /// <summary>
    /// Same pattern, opening the custom search landing page.
    /// </summary>
    protected virtual void ShowCustomSearchLanding(MenuItemPosition position)
    {
      int groupId = position == null ? -1 : position.GroupId;
      int childId = position == null ? -1 : position.ChildId;

      if (HighlightedGroupId == groupId && HighlightedChildId == childId)
      {
        OnCloseMenu();
        return;
      }

      var p = new CustomSearchLandingParameter()
      {
        StackType = ViewModelStackType.CustomSearchLanding,
        HighlightedGroupId = groupId,
        HighlightedChildId = childId
      };

      this.NavigatePublic<CustomSearchLandingViewModel, CustomSearchLandingParameter>(p);

      ViewModelDidDisappear();
    }

    /// <summary>
    /// Refreshes the repository list, then shows the picker. Choosing a repository leads to one of
    /// four paths: an automatic switch, a logout prompt, a credential prompt, or nothing when the
    /// chosen name is empty or already current.
    /// </summary>
    protected async void ShowRepoListInDialog()
    {
      //try refresh the repository list for form C9 and up, this is because in C9, we have profile and can potentially log into another repository, so we need to make sure we have the correct name before we show that on the list
      await Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.RefreshRepositoryList();

      // Transform repository name string into ListPickerDialogItem object
      var items = new List<ListPickerDialogItem>();
      // Item ids are 1-based (index plus one). The entry whose name equals the first selected
      // repository is marked as selected.
      items.AddRange(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AllRepositories.Values.Select((Repository r, int i) => new ListPickerDialogItem()
      {
        ItemText = r.Name,
        ItemId = i + 1,
        // selected repository should be index zero inside the selected repository collection
        IsSelected = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedRepositories[0].Equals(r.Name)
      }));

      DialogViewPresenter.ShowDialog(new TextListPickerDialogViewModel()
      {
        Title = Strings.UI_CHOOSE_A_REPOSITORY,
        Items = items,
        Style = DialogStyle.Bottom
      }, (ListPickerDialogResult<ListPickerDialogItem> result) =>
      {
        // A cancelled picker changes nothing, not even AttemptedRepoSwitchName.
        if (!result.IsCanceled)
        {
          string repoName = result.SelectedItem.ItemText;

          // record the intended switch repo name in case we need to use it to open up a server log in page for saml
          Mvx.IoCProvider.Resolve<IUserSettingsManager>().AttemptedRepoSwitchName = repoName;
          // The attempted name is stored even when this check then returns early for an empty name
          // or the current repository.
          if (string.IsNullOrEmpty(repoName) || Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName == repoName)
            return;
          // Both the current and the target repository use SSO. Here the dictionary is indexed by
          // name, and RepoName is checked for null first so the lookup has a key.
          if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName != null && Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AllRepositories[Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName].UseSSO && Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AllRepositories[repoName].UseSSO)
          {
            // Servers at WS 10.4.1 or later switch in place. Older ones need a full logout, after
            // which the target repository is preselected.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1041AndUp)
            {
              // try auto switch if the server supports it
              SwitchRepositoryOperation.SwitchToRepository(repoName, (type, o) => {
                  // Marking the new screen as first makes its Back log out, as HomeViewModel.Back
                  // does for IsFirstContentViewModel.
                  o.IsFirst = true;
                  // Navigation and closing the menu are marshalled onto the main thread from the
                  // switch callback.
                  InvokeOnMainThread(() =>
                  {
                    this.NavigatePublicWithTypeCast(type, o);
                    OnCloseMenu();
                  }, true);
                });
            }
            else
            {
              Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog(new MessageDialogViewModel() { Title = Strings.UI_LOG_OUT_CAP, Message = Strings.MSG_SWITCH_REPO_SIGN_OUT }, (MessageDialogResult serverWarning) =>
              {
                if (serverWarning.IsCanceled)
                  return;
                // Logs out first, then leaves SelectedRepositories holding only the chosen name.
                // That puts it at index 0, which the picker uses to mark the selection.
                LogOutOperation.LogOut();
                Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedRepositories.Clear();
                Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedRepositories.Add(repoName);
              });
            }
          }
          else
          {
            // if we got here, it means we are switching from a SAML repo to a non SSO repo or vise versa, need to log out either way
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName == null || (!Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AllRepositories[Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName].UseSSO && Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AllRepositories[repoName].UseSSO || Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AllRepositories[Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName].UseSSO && !Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AllRepositories[repoName].UseSSO))
            {
              // This branch covers no current repository, or SSO flags that differ between the two
              // repositories. The user must confirm a logout, after which the target becomes the
              // only selected repository.
              Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog(new MessageDialogViewModel() { Title = Strings.UI_LOG_OUT_CAP, Message = Strings.MSG_SWITCH_REPO_SIGN_OUT }, (MessageDialogResult switchResult) =>
              {
                if (switchResult.IsCanceled)
                  return;
                LogOutOperation.LogOut();
                Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedRepositories.Clear();
                Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedRepositories.Add(repoName);
              });
            }
            else
            {
              // Both repositories are non-SSO, so credentials are collected and the switch happens
              // without logging out first.
              DialogViewPresenter.ShowDialog(new UserNamePasswordDialogViewModel()
              {
                Title = Strings.UI_SIGN_IN,
                ShouldShowSigningIntoString = true
              }, (UserNamePasswordDialogResult credentials) =>
              {
                // A cancelled dialog or a blank username ends the flow without switching and
                // without any message.
                if (!credentials.IsCanceled && !string.IsNullOrWhiteSpace(credentials.Username))
                {
                  SwitchRepositoryOperation.SwitchToRepository(repoName, (type, o) => {
                    o.IsFirst = true;
                    InvokeOnMainThread(() =>
                    {
                      this.NavigatePublicWithTypeCast(type, o);
                      OnCloseMenu();
                    }, true);
                  }, credentials.Username, credentials.Password);
                }
              });
            }
          }
        }
      });
    }

    /// <summary>
    /// No highlight check and no highlight coordinates, so Help navigates on every tap.
    /// </summary>
    protected virtual void ShowHelp()
    {
      var p = new ContentViewModelParameter()
      {
        StackType = ViewModelStackType.Help
      };

      this.NavigatePublic<HelpViewModel, ContentViewModelParameter>(p);

      ViewModelDidDisappear();
    }

    protected virtual void ShowSetting()
    {
      // Settings always uses (-1, -1). Because entries invoked with a null position also fall back
      // to (-1, -1), any such entry counts as already selected while Settings is shown.
      if (HighlightedGroupId == -1 && HighlightedChildId == -1)
      {
        OnCloseMenu();
        return;
      }

      var p = new ContentViewModelParameter()
      {
        StackType = ViewModelStackType.Setting,
        HighlightedGroupId = -1,
        HighlightedChildId = -1
      };

      this.NavigatePublic<SettingsViewModel, ContentViewModelParameter>(p);

      // The hook is skipped only on a Windows device that is not a phone.
      if (BaseApp.Platform != PlatformType.Windows || BaseApp.Device == DeviceType.Phone)
      {
        ViewModelDidDisappear();
      }
    }

    /// <summary>
    /// Shows the passcode dialog in authentication mode and opens the offline documents only when
    /// it was not cancelled.
    /// </summary>
    private void RunPasscodeAuthentication(MenuItemPosition position)
    {
      DialogViewPresenter.ShowDialog<PasscodeDialogResult>(new PasscodeDialogViewModel(PasscodeDialogStyle.Authentication), (PasscodeDialogResult result) =>
      {
        if (!result.IsCanceled)
        {
          ShowOfflineDocuments(position);
        }
      });
    }

    /// <summary>
    /// No highlight check happens here, since callers such as ShowOffline do it first.
    /// ShowAllEntries is always false on this path, unlike ShowOfflineFiles.
    /// </summary>
    private void ShowOfflineDocuments(MenuItemPosition position)
    {
      int groupId = position == null ? -1 : position.GroupId;
      int childId = position == null ? -1 : position.ChildId;

      OfflineListing offlineListing = Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<OfflineListing>(OfflineListing.GetListingID(), true, false, null, SortType.Name_Asc_Repo);
      offlineListing.ShowAllEntries = false;
      offlineListing.DownloadPage(0);

      var p = new OfflineListingViewModelParameter()
      {
        ListingID = OfflineListing.GetListingID(),
        ShowDocument = true,
        StackType = ViewModelStackType.Offline,
        HighlightedGroupId = groupId,
        HighlightedChildId = childId,
        IsFromSearchResult = false,
        SearchResultRootEntryId = -1
      };

      this.NavigatePublic<OfflineListingViewModel, OfflineListingViewModelParameter>(p);

      ViewModelDidDisappear();
    }

    /// <summary>
    /// Only the highlight check is added before the shared offline documents path.
    /// </summary>
    protected virtual void ShowOffline(MenuItemPosition position)
    {
      int groupId = position == null ? -1 : position.GroupId;
      int childId = position == null ? -1 : position.ChildId;

      if (HighlightedGroupId == groupId && HighlightedChildId == childId)
      {
        OnCloseMenu();
        return;
      }

      ShowOfflineDocuments(position);
    }

    /// <summary>
    /// Lists all offline entries only when logged out. It navigates to the local file listing
    /// rooted at the offline file manager's root directory, and ViewModelDidDisappear is not called
    /// after this navigation.
    /// </summary>
    protected virtual void ShowOfflineFiles(MenuItemPosition position)
    {
      int groupId = position == null ? -1 : position.GroupId;
      int childId = position == null ? -1 : position.ChildId;

      if (HighlightedGroupId == groupId && HighlightedChildId == childId)
      {
        OnCloseMenu();
        return;
      }

      OfflineListing offlineListing = Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<OfflineListing>(OfflineListing.GetListingID(), true, false, null, SortType.Name_Asc_Repo);
      offlineListing.ShowAllEntries = !Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedIn;
      offlineListing.DownloadPage(0);

      this.NavigatePublic<LocalFileListingViewModel, LocalFileListingViewModelParameter>(new LocalFileListingViewModelParameter() { ParentId = Mvx.IoCProvider.Resolve<IOfflineFileManager>().RootDirectoryId, StackType = ViewModelStackType.OfflineFiles, HighlightedGroupId = groupId, HighlightedChildId = childId, ListingID = OfflineListing.GetListingID(), ShowDocument = true });
    }

    /// <summary>
    /// Opens the offline form instance list with the tapped coordinates and StackType OfflineForms.
    /// </summary>
    protected virtual void ShowOfflineForms(MenuItemPosition position)
    {
      int groupId = position == null ? -1 : position.GroupId;
      int childId = position == null ? -1 : position.ChildId;

      if (HighlightedGroupId == groupId && HighlightedChildId == childId)
      {
        OnCloseMenu();
        return;
      }

      this.NavigatePublic<OfflineFormInstanceListingViewModel, OfflineFormInstanceListingViewModel.Parameter>(new OfflineFormInstanceListingViewModel.Parameter() { StackType = ViewModelStackType.OfflineForms, HighlightedGroupId = groupId, HighlightedChildId = childId });
    }

    /// <summary>
    /// The parameter uses StackType OfflineForms, the same stack type as ShowOfflineForms.
    /// </summary>
    protected virtual void ShowOfflineProcesses(MenuItemPosition position)
    {
      int groupId = position == null ? -1 : position.GroupId;
      int childId = position == null ? -1 : position.ChildId;

      if (HighlightedGroupId == groupId && HighlightedChildId == childId)
      {
        OnCloseMenu();
        return;
      }

      this.NavigatePublic<OfflineFormListingViewModel, OfflineFormListingViewModel.Parameter>(new OfflineFormListingViewModel.Parameter() { StackType = ViewModelStackType.OfflineForms, HighlightedGroupId = groupId, HighlightedChildId = childId, IsFromSearchResult = false });
    }    

    /// <summary>
    /// Picks the confirmation text from upload state. Pending documents with form uploads running
    /// gives the both-upload text, pending documents alone the document-upload text, form uploads
    /// alone the form-upload text, and otherwise the plain confirmation.
    /// </summary>
    public virtual void DoLogout()
    {
      string message = Strings.MSG_LOG_OUT_CONFIRMATION;

      if (!Mvx.IoCProvider.Resolve<IUploadQueueManager>().AreAllDocumentsUploaded)
      {
        if (Mvx.IoCProvider.Resolve<IOfflineFormManager>().IsUploadingForms)
          message = Strings.MSG_LOG_OUT_WITH_BOTH_UPLOAD;
        else 
          message = Strings.MSG_LOG_OUT_WITH_UPLOAD;
      }
      else if (Mvx.IoCProvider.Resolve<IOfflineFormManager>().IsUploadingForms)
      {
        message = Strings.MSG_LOG_OUT_WITH_FORM_UPLOAD;
      }
      // LogOutOperation.LogOut runs only when the dialog is confirmed; cancelling leaves the
      // session unchanged.
      DialogViewPresenter.ShowDialog(new MessageDialogViewModel() { Title = Strings.UI_LOG_OUT, Message = message }, (MessageDialogResult result) =>
                                  {
                                    if (!result.IsCanceled)
                                    {
                                      LogOutOperation.LogOut();
                                    }
                                  });
    }

    /// <summary>
    /// Called after most navigations. It does nothing here so derived classes can react, for
    /// example by closing their menu.
    /// </summary>
    protected virtual void ViewModelDidDisappear()
    {
      //don't do anything by default
    }

    protected virtual void HandleTaskCountMessage (TaskCountMessage message)
    {
      // The two task properties are recomputed on read, so raising them is enough. The badges
      // inside MenuItems are patched in place, and MenuItems is then raised because the dictionary
      // object itself has not changed.
      RaisePropertyChanged(() => ShouldShowTaskCount);
      RaisePropertyChanged(() => TaskCountText);
      UpdateIndicators();

      RaisePropertyChanged(() => MenuItems);
    }

    /// <summary>
    /// The int argument is ignored; counts are read again from the offline form manager.
    /// </summary>
    private void OfflineTaskCountUpdated(object sender, int e)
    {
      UpdateIndicators();

      RaisePropertyChanged(() => MenuItems);
    }

    // updates the task and offline indicators
    public virtual void UpdateIndicators()
    {
      // Returns quietly before the first UpdateMenuItems call has built the menu.
      if (MenuItems == null)
        return;

      // FirstOrDefault on a dictionary yields a default pair whose Key is null when nothing
      // matches. Only the first forms group is updated, so with several form servers the later
      // groups keep their build-time counts.
      var formHeader = MenuItems.FirstOrDefault(kvp => kvp.Key.Type == MenuHeaderType.Form);
      if (formHeader.Key == null)
        return;
      
      formHeader.Key.IndicationNumber = 0;
      // First() is always the Tasks item, because every forms list starts with it.
      formHeader.Value.First().IndicationNumber = Mvx.IoCProvider.Resolve<IFormManager>().TaskCount;

      var offlineHeader = MenuItems.FirstOrDefault(kvp => kvp.Key.Type == MenuHeaderType.LocalFiles);
      // The offline group exists in both layouts built by UpdateMenuItems, so this return only
      // matters for menus built in some other way.
      if (offlineHeader.Key == null)
        return;
      offlineHeader.Key.IndicationNumber = 0;

      // Missing in PA mode, where the offline Tasks entry is omitted, so a null result is skipped.
      var offlineFileMenuItem = offlineHeader.Value.FirstOrDefault(item => item.StackType == ViewModelStackType.OfflineForms);
      if (offlineFileMenuItem != null)
      {
        offlineFileMenuItem.IndicationNumber = Mvx.IoCProvider.Resolve<IOfflineFormManager>().OfflineTaskCount;
        offlineFileMenuItem.ShouldShowErrorIndicator = Mvx.IoCProvider.Resolve<IOfflineFormManager>().OfflineErrorInstanceCount > 0;
      }
    }

    /// <summary>
    /// The null check avoids an exception when no view has subscribed to CloseMenu.
    /// </summary>
    private void OnCloseMenu()
    {
      if (CloseMenu != null)
        CloseMenu();
    }

    /// <summary>
    /// Closes the view with both flags false.
    /// </summary>
    private void CloseOfflineLoginViewMessageReceived(CloseOfflineLoginViewMessage message)
    {
      OnCloseView(false, false);
    }

    /// <summary>
    /// Three passes. If an item already matches the highlighted coordinates and the StackType, the
    /// method returns immediately, and items keep the snapshot they were built with. Otherwise the
    /// highlight is moved to an item with the current StackType, and every item then receives the
    /// new HighlightedPosition.
    /// </summary>
    private void UpdateHighlightedPosition()
    {
      foreach (List<MenuItem> items in MenuItems.Values)
      {
        foreach (MenuItem menuItem in items)
        {
          if (menuItem.Position.GroupId == HighlightedGroupId && menuItem.Position.ChildId == HighlightedChildId && menuItem.StackType == StackType)
            return;
        }
      }

      //Find first match on ViewModelStackType
      foreach (var items in MenuItems.Values)
      {
        foreach (var menuItem in items)
        {
          if (menuItem.StackType == StackType)
          {
            HighlightedGroupId = menuItem.Position.GroupId;
            HighlightedChildId = menuItem.Position.ChildId;
            // break leaves only the inner loop, so a later group that also contains the stack type
            // overwrites the choice. For example, two form servers with StackType Tasks end at (1,
            // 0). When nothing matches, the highlight stays unchanged.
            break;
          }
        }
      }

      // Items were built with the old snapshot, so each one must receive the updated position to
      // render the correct highlight.
      foreach (var items in MenuItems.Values)
      {
        foreach (var item in items)
        {
          item.HighlightedPosition = HighlightedPosition;
        }
      }
    }

    public void ShowBrowserFromMenuItems()
    {
      // forcing the code to show browser
      this.UpdateMenuItems();
      // Runs the Browser command of each group that has one, passing that item's position. If that
      // entry is already highlighted, the menu only closes.
      foreach (var items in MenuItems.Values)
      {
        var menuItem = items.FirstOrDefault(item => item.StackType == ViewModelStackType.Browser);
        if (menuItem != null)
        {
          menuItem.Command.Execute(menuItem.Position);
        }
      }
    }

    public void ShowTasksFromMenuItems()
    {
      // forcing the code to show task
      this.UpdateMenuItems();
      // With several form servers, every forms group has a Tasks item, so the command runs once
      // per group with that group's position.
      foreach (var items in MenuItems.Values)
      {
        var menuItem = items.FirstOrDefault(item => item.StackType == ViewModelStackType.Tasks);
        if (menuItem != null)
        {
          menuItem.Command.Execute(menuItem.Position);
        }
      }
    }
  }
}
