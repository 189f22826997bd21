/*
 * Represents one entry in the home view model's side menu. It wraps a command supplied by whoever
 * creates it, and each time it is invoked it decides whether that command can run straight away or
 * must wait for an offline login. When the entry's header is not logged in and the entry is not an
 * offline stack type, it publishes a close message and gives the login profile manager a title and
 * a callback. It then opens the offline login view, and the callback later routes to a matching
 * entry in the repository or form server group. The highlight state, count badge and error
 * indicator are all derived from the position pair and the indication number.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.ViewModel
{
    /// <summary>
    /// HeaderItem and ViewModel must be assigned before Command runs or LogOutColorState is read,
    /// because both read them directly.
    /// </summary>
    public class MenuItem : BaseViewModel
    {
        /// <summary>
        /// The wrapped command supplied at construction; every call passes Position as its
        /// parameter.
        /// </summary>
        private readonly ICommand _command;
        private int _indicationNumber;
        private bool _shouldShowErrorIndicator;

        /// <summary>
        /// This command will check if the user has logged into the repository or form server corresponding to this menu item.
        /// </summary>
        public ICommand Command
        {
            get
            {
                // A new MvxCommand is built on each read of the property, so every execution sees
                // the current HeaderItem, StackType and Position.
                return new MvxCommand(() =>
                {
                    // Offline file, form and process stacks skip the login check and run the
                    // wrapped command directly, as do entries whose header is already logged in.
                    if (!HeaderItem.IsLoggedIn && StackType != ViewModelStackType.OfflineFiles && StackType != ViewModelStackType.OfflineForms && StackType != ViewModelStackType.OfflineProcesses)
                    {
                        Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new CloseOfflineLoginViewMessage(this));
                        Mvx.IoCProvider.Resolve<ILoginProfileManager>().Title = Title;
                        // Callback stored on the login profile manager; it refreshes the menu
                        // before routing, so the group lookups below see the updated MenuItems.
                        Mvx.IoCProvider.Resolve<ILoginProfileManager>().OfflineLoggedInAction = () =>
                        {
                            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new CloseOfflineLoginViewMessage(this));
                            ViewModel.UpdateMenuItems();
                            switch (StackType)
                            {
                                case ViewModelStackType.Browser:
                                case ViewModelStackType.Upload:
                                case ViewModelStackType.Recent:
                                case ViewModelStackType.Starred:
                                    if (ViewModel.IsRepoLoggedIn)
                                    {
                                        // Picks the first menu group whose key names a non-blank
                                        // repository; if there is none, control leaves the inner
                                        // if and reaches the break below without navigating.
                                        var repoItems = ViewModel.MenuItems.FirstOrDefault(kvp => !string.IsNullOrWhiteSpace(kvp.Key.Repository)).Value;
                                        if (repoItems != null)
                                        {
                                            var menuItem = repoItems.FirstOrDefault(item => item.StackType == StackType);
                                            if (menuItem != null)
                                            {
                                                // Executing the matching entry's own Command repeats
                                                // the login check against that entry's header before
                                                // its wrapped command runs.
                                                menuItem.Command.Execute(menuItem.Position);
                                            }
                                            else
                                            {
                                                ViewModel.ShowBrowserFromMenuItems();
                                            }
                                            break;
                                        }
                                    }
                                    else if (ViewModel.IsFormLoggedIn)
                                    {
                                        // With no repository login but a form server login, a
                                        // repository-type entry falls back to the tasks view.
                                        ViewModel.ShowTasksFromMenuItems();
                                    }
                                    break;
                                case ViewModelStackType.Forms:
                                case ViewModelStackType.Tasks:
                                case ViewModelStackType.Drafts:
                                case ViewModelStackType.History:
                                case ViewModelStackType.Team:
                                    if (ViewModel.IsFormLoggedIn)
                                    {
                                        // Same lookup as for repository entries, but keyed on a
                                        // non-blank FormServer.
                                        var formItems = ViewModel.MenuItems.FirstOrDefault(kvp => !string.IsNullOrWhiteSpace(kvp.Key.FormServer)).Value;
                                        if (formItems != null)
                                        {
                                            var menuItem = formItems.FirstOrDefault(item => item.StackType == StackType);
                                            if (menuItem != null)
                                            {
                                                menuItem.Command.Execute(menuItem.Position);
                                            }
                                            else
                                            {
                                                ViewModel.ShowTasksFromMenuItems();
                                            }
                                            break;
                                        }
                                    }
                                    else if (ViewModel.IsRepoLoggedIn)
                                    {
                                        // Form-type entries fall back to the browser when only the
                                        // repository is logged in.
                                        ViewModel.ShowBrowserFromMenuItems();
                                    }
                                    break;
                                default:
                                    // Any other stack type simply runs this entry's own wrapped
                                    // command.
                                    _command.Execute(Position);
                                    break;
                            }
                        };
                        // The title and callback are assigned before this call, so they are
                        // already set when the offline login view is opened.
                        ShowOfflineLoginViewModel(Position.GroupId, Position.ChildId, false);
                    }
                    else
                    {
                        _command.Execute(Position);
                    }
                });
            }
        }

        /// <summary>
        /// Indicates whether the item is highlighted according to the current stack
        /// </summary>
        public bool IsHighlighted
        {
            get
            {
                // Value comparison through MenuItemPosition.Equals: positions (1,2) and (1,2)
                // match, and a null HighlightedPosition gives false.
                return Position.Equals(HighlightedPosition);
            }
        }

        public string Title { get; set; }

        /// <summary>
        /// Current menu item position in the current view
        /// </summary>
        public MenuItemPosition Position { get; set; }

        /// <summary>
        /// HighlightedPosition is the menu item position as per the view banner/stack
        /// </summary>
        public MenuItemPosition HighlightedPosition { get; set; }

        public ViewModelStackType StackType { get; set; }

        public MenuHeaderItem HeaderItem { get; set; }

        public HomeViewModel ViewModel { get; set; }

        public int IndicationNumber
        {
            get
            {
                return _indicationNumber;
            }
            set
            {
                _indicationNumber = value;
                // Both properties are computed from this value, so bound badge views need the
                // change raised here.
                RaisePropertyChanged(() => CountText);
                RaisePropertyChanged(() => ShouldShowTaskCount);
            }
        }

        /// <summary>
        /// True only for SingleItem or Repository headers that are not logged in; any other header
        /// type gives false.
        /// </summary>
        public bool LogOutColorState { get { return ((HeaderItem.Type == MenuHeaderType.SingleItem || HeaderItem.Type == MenuHeaderType.Repository) && !HeaderItem.IsLoggedIn); } }

        /// <summary>
        /// Formats with group separators and no decimals in the culture from ICultureInfoUtil, e.g.
        /// 12345 becomes "12,345" under an English culture.
        /// </summary>
        public string CountText { get { return IndicationNumber.ToString("N0", Mvx.IoCProvider.Resolve<ICultureInfoUtil>().GetCultureInfo()); } }

        public bool ShouldShowTaskCount
        {
            get
            {
                // Zero or negative counts hide the badge.
                return IndicationNumber > 0;
            }
        }

        public bool ShouldShowErrorIndicator
        {
            get
            {
                return _shouldShowErrorIndicator;
            }
            set
            {
                _shouldShowErrorIndicator = value;
                // The notification is raised on every assignment, even when the value is
                // unchanged.
                RaisePropertyChanged(() => ShouldShowErrorIndicator);
            }
        }

        /// <summary>
        /// StackType, HeaderItem and ViewModel are left unset here and must be assigned before use.
        /// </summary>
        public MenuItem(MenuItemPosition position, string title, ICommand command, MenuItemPosition highlightedPosition)
        {
            Position = position;
            Title = title;
            _command = command;
            HighlightedPosition = highlightedPosition;
        }
    }
}
