/*
 * Runs the screen where the user reassigns one or more form tasks to users or to a team, with two
 * back ends: worker resumes from JSON for the legacy flow, or task views for the PA flow, chosen
 * by IUserSettingsManager.IsPA. MvvmCross calls Prepare with the parameter, then Initialize, which
 * runs OldInit to load tasks, preselect the current team and start the first user lookup. Typing
 * into Username restarts the search through RefreshFilterList, which cancels any pending request
 * before sending a new one. Team mode downloads the team list on demand and shows a picker.
 * Confirm builds a ReassignTasksOperation and navigates back once any task succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using Obnevio.Mobile.Core.Network.PAForms;
using Obnevio.Mobile.Core.Operation.FormOperation;

namespace Obnevio.Mobile.Core.ViewModel.Forms
{
    public class FormReassignViewModel : ContentViewModel, IMvxViewModel<FormReassignViewModelParameter>
    {
        /// <summary>
        /// Legacy tasks, deserialized in OldInit from the parameter's JSON; null when the parameter
        /// carries none.
        /// </summary>
        public List<WorkerResumeDC> WorkerResumes { get; set; }
        /// <summary>
        /// Tasks for the PA flow, taken as is from the parameter; when set, they take precedence
        /// over WorkerResumes in HasDrafts.
        /// </summary>
        public List<Model.BusinessLayer.TaskView> PATasks { get; set; }
        /// <summary>
        /// When true, the task stays with its current team: AssignedTeam is the reassign target in
        /// team mode, the picker counts as already satisfied, and legacy user searches are limited
        /// to that team.
        /// </summary>
        public bool TeamOnly { get; set; }
        /// <summary>
        /// The team the task(s) currently belong to, set only in OldInit; it drives the default
        /// suggestion list and the "current team" label in the picker.
        /// </summary>
        public Team AssignedTeam { get; set; }
        /// <summary>
        /// Starts true, so the screen opens in user-picking mode; IsPickingTeam is the negation of
        /// this same field.
        /// </summary>
        private bool _isPickingUser = true;
        public ObservableCollection<UserEntry> SelectedUsers { get; set; } = new ObservableCollection<UserEntry>();

        /// <summary>
        /// Defaults to true, but it is only passed on when ShouldShowKeepDraftCheckbox is also
        /// true.
        /// </summary>
        private bool _keepDraft = true;
        public string Comment { get; set; } = "";

        private string _username;
        private UserEntry _highlightedSelectedUserEntry;

        private UserEntry _highlightedFilteredUserEntry;
        /// <summary>
        /// Pending legacy user search; while it or the PA one is non-null, FilterListLoading is
        /// true.
        /// </summary>
        private GetUsersWS _inFlightGetUserWS;
        private IWebService<List<TaskUserView>> _inFlightGetPAUserListWS;
        /// <summary>
        /// Cached result of the search made with an empty Username (the team's members), reused
        /// when the query is cleared so the same request isn't sent again.
        /// </summary>
        private List<UserEntry> _defaultFilteredUsers;
        /// <summary>
        /// Downloaded teams, null until the first team download succeeds; the assigned team is
        /// moved to index 0.
        /// </summary>
        private List<Team> _teamList;
        /// <summary>
        /// Team picked in the team picker dialog; stays null until the user confirms a choice
        /// there.
        /// </summary>
        private Team _theChosenTeam;
        private GetTeamsWS _inflightTeamsWs;
        private GetAllPATeamListWS _inflightPATeamsWs;
        /// <summary>
        /// Token of the open progress dialog for the team download; null when no dialog is open or
        /// the user cancelled it, which tells the download callback whether to reopen the picker.
        /// </summary>
        private string _teamProgressDialogToken;

        public FormReassignViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
            // Starts as an empty list so the Count-based properties work before the first refresh
            // assigns a list.
            this.FilteredUsers = new List<UserEntry>();
        }

        /// <summary>
        /// If there are already users selected, and the user is back clicking the back arrow, give them a chance to cancel.
        /// </summary>
        public override void Back()
        {
            // Only user mode with chosen users has input to lose; team mode and an empty selection
            // go straight back.
            if (IsPickingUser && SelectedUsers.Count > 0)
            {
                ShowMessageDialog(Resources.Strings.UI_CONFIRM, Resources.Strings.UI_REASSIGN_CANCEL, result =>
                {
                    // The base Back runs only if the user confirms; cancelling the dialog keeps
                    // the screen open.
                    if (!result.IsCanceled)
                    {
                        //ok to cancel whole reassign process
                        base.Back();
                    }
                });

            }
            else
            {
                //There's no user input to make you lose by canceling.
                base.Back();
            }
        }


        public override async Task Initialize()
        {
            await base.Initialize();

            // Relies on Prepare having stored the parameter before Initialize runs.
            this.OldInit(_parameter);
        }

        private FormReassignViewModelParameter _parameter;

        public void Prepare(FormReassignViewModelParameter parameter)
        {
            _parameter = parameter;
        }

        /// <summary>
        /// Loads the tasks and preselects a team, then refreshes the suggestions so the team's
        /// members appear with no query typed. If both task kinds are present, the PA block runs
        /// last, so its team overwrites AssignedTeam.
        /// </summary>
        public void OldInit(FormReassignViewModelParameter parameter)
        {
            this.TeamOnly = parameter.TeamOnly;

            // An empty or whitespace JSON string leaves WorkerResumes null, and the legacy branch
            // is skipped.
            if (!String.IsNullOrWhiteSpace(parameter.SerializedWorkResumeDCs))
            {
                this.WorkerResumes = JsonConvert.DeserializeObject<List<WorkerResumeDC>>(parameter.SerializedWorkResumeDCs);
                // Preselection only uses the first resume. For example, three resumes without
                // TeamOnly give no AssignedTeam, so an empty query shows no suggestions.
                if (TeamOnly || WorkerResumes.Count == 1)
                {
                    //if there's only 1 task selected, can pre-select team if available
                    if (WorkerResumes[0].Team != null)
                    {
                        AssignedTeam = new Team() { FormTeamDC = WorkerResumes[0].Team };
                    }
                }
                // With AssignedTeam set and no Username, this fetches the team members as the
                // default list.
                RefreshFilterList();
            }
            this.PATasks = parameter.PATasks;
            if (PATasks != null)
            {
                if (TeamOnly || PATasks.Count == 1)
                {
                    //if there's only 1 task selected, can pre-select team if available
                    if (PATasks[0].TeamID != null)
                    {
                        // Wraps the task's team id and name in a SimpleTeamDC so it can be
                        // compared with teams from the PA team download.
                        AssignedTeam = new Team() { PATeamDC = new Network.Forms.DataContract.PAForms.SimpleTeamDC() { Id = PATasks[0].TeamID.Value, Name = PATasks[0].TeamName } };
                    }
                }
                RefreshFilterList();
            }
        }

        public string Title
        {
            get { return Resources.Strings.UI_FORM_TASK_REASSIGN; }
        }

        public string UserText
        {
            get { return Resources.Strings.UI_USER; }
        }

        /// <summary>
        /// Setting this to a new value raises change notifications for IsPickingTeam and for every
        /// property that depends on the mode; setting the same value raises nothing.
        /// </summary>
        public bool IsPickingUser
        {
            get { return _isPickingUser; }
            set
            {
                if (_isPickingUser != value)
                {
                    _isPickingUser = value;
                    this.RaisePropertyChanged(nameof(IsPickingUser));
                    this.RaisePropertyChanged(() => IsPickingTeam);
                    this.RaisePropertyChanged(() => CanConfirm);
                    this.RaisePropertyChanged(() => EmptySuggestions);
                    this.RaisePropertyChanged(() => EmptyUsernameAndSuggestions);
                }
            }
        }

        /// <summary>
        /// Mirror of IsPickingUser over the same field: setting it to true stores false in
        /// _isPickingUser.
        /// </summary>
        public bool IsPickingTeam
        {
            get { return !_isPickingUser; }
            set
            {
                if (_isPickingUser == value)
                {
                    _isPickingUser = !value;
                    this.RaisePropertyChanged(nameof(IsPickingTeam));
                    this.RaisePropertyChanged(() => IsPickingUser);
                    this.RaisePropertyChanged(() => CanConfirm);
                    this.RaisePropertyChanged(() => EmptySuggestions);
                    this.RaisePropertyChanged(() => EmptyUsernameAndSuggestions);
                }
            }
        }

        public ICommand PickingUserClickCommand
        {
            // A new command is created on every get; each one only switches the mode.
            get { return new MvxCommand(() => IsPickingUser = true); }
        }

        public ICommand PickingTeamClickCommand
        {
            get { return new MvxCommand(() => IsPickingUser = false); }
        }

        /// <summary>
        /// Builds the "currently assigned" text, adding a discard-draft warning first when there
        /// are drafts and keeping them isn't supported. Worker resumes are checked before PA tasks.
        /// With several tasks, the count replaces the names; for example, 3 tasks give the
        /// multiple-tasks formatter with 3.
        /// </summary>
        public string CurrentlyAssignedText
        {
            get
            {

                string discardDraftText = "";
                if (this.HasDrafts && !Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormsSupportKeepingDrafts)
                {
                    discardDraftText = Resources.Strings.UI_REASSIGN_DISCARD_DRAFT_WARNING + "\n\n";
                }
                string assigned = "";
                if (WorkerResumes != null)
                {
                    if (WorkerResumes.Count > 1)
                    {
                        return discardDraftText + string.Format(Resources.Strings.UI_MULTIPLE_TASKS_SELECTED_FORMATTER, WorkerResumes.Count);
                    }
                    // With no owner, every approver is listed, joined by commas.
                    if (WorkerResumes[0].Owner != null) //existing owner
                    {
                        assigned = UserDC.GetName(WorkerResumes[0].Owner);
                    }
                    else
                    {
                        assigned = string.Join(", ", WorkerResumes[0].Approvers.Select(UserDC.GetName));
                    }
                }
                else if (PATasks != null)
                {
                    if (this.PATasks.Count > 1)
                    {
                        return discardDraftText + string.Format(Resources.Strings.UI_MULTIPLE_TASKS_SELECTED_FORMATTER, PATasks.Count);
                    }
                    if (this.PATasks[0].Owner != null)//existing owner
                    {
                        assigned = this.PATasks[0].Owner.DisplayName;
                    }
                    else if (this.PATasks[0].Approvers.Count == 0 && !string.IsNullOrEmpty(this.PATasks[0].TeamName)) //only 1 team, no approver
                    {
                        assigned = this.PATasks[0].TeamName;
                    }
                    else
                    {
                        assigned = string.Join(", ", this.PATasks[0].Approvers.Select(a => a.DisplayName));
                    }
                }
                return discardDraftText + string.Format(Resources.Strings.UI_CURRENT_ASSIGNED_TO_FORMATTER, assigned);
            }
        }

        #region Users
        /// <summary>
        /// The placeholder shows only while no user is chosen; once a chip exists, the text is
        /// empty.
        /// </summary>
        public string UsernamePlaceHolder
        {
            get
            {
                if (SelectedUsers.Count <= 0)
                {
                    return Resources.Strings.UI_USERNAME_PLACEHOLDER;
                }
                return "";
            }
        }

        /// <summary>
        /// Every assignment re-runs the search, even when the same value is set again.
        /// </summary>
        public string Username
        {
            get { return _username; }
            set
            {
                _username = value;
                this.RaisePropertyChanged(() => Username);
                RefreshFilterList();
            }
        }

        /// <summary>
        /// Updates the query and re-runs the search without raising Username's change notification,
        /// so bindings on Username aren't told about it.
        /// </summary>
        public void SetUsername(string username)
        {
            _username = username;
            RefreshFilterList();
        }

        /// <summary>
        /// Keeps at most one chosen user flagged IsHighlighted by clearing the flag on the previous
        /// entry before flagging the new one; null just clears it.
        /// </summary>
        public UserEntry HighlightedSelectedUserEntry
        {
            get { return _highlightedSelectedUserEntry; }
            set
            {
                if (_highlightedSelectedUserEntry != null)
                {
                    _highlightedSelectedUserEntry.IsHighlighted = false;
                }
                _highlightedSelectedUserEntry = value;
                if (_highlightedSelectedUserEntry != null)
                {
                    _highlightedSelectedUserEntry.IsHighlighted = true;
                }
            }
        }

        public ICommand SelectedUserClickCommand
        {
            get { return new MvxCommand<UserEntry>(SelectedUserClicked); }
        }

        private void SelectedUserClicked(UserEntry user)
        {
            HighlightedSelectedUserEntry = user;
        }

        public ICommand SelectUserCommand
        {
            get { return new MvxCommand<UserEntry>(this.SelectUser); }
        }

        public ICommand RemoveUserCommand
        {
            get { return new MvxCommand<UserEntry>(this.RemoveUser); }
        }

        /// <summary>
        /// Adds a user, first removing any entry with the same Id, so choosing a user again moves
        /// them to the end instead of duplicating them. The lock only orders this method against
        /// RemoveUser.
        /// </summary>
        private void SelectUser(UserEntry user)
        {
            lock (this)
            {
                var toRemove = SelectedUsers.FirstOrDefault(usr => usr.Id == user.Id);
                if (toRemove != null)
                {
                    SelectedUsers.Remove(toRemove);
                    // The highlight must not point at an entry that is no longer in SelectedUsers.
                    if (HighlightedSelectedUserEntry != null
                        && HighlightedSelectedUserEntry.Id == toRemove.Id)
                    {
                        HighlightedSelectedUserEntry = null;
                    }
                }
                SelectedUsers.Add(user);
            }
            this.RaisePropertyChanged(() => UsernamePlaceHolder);
            this.RaisePropertyChanged(() => CanConfirm);
        }

        /// <summary>
        /// Removes the entry matching the user's Id; if none matches, it returns before raising any
        /// notifications.
        /// </summary>
        private void RemoveUser(UserEntry user)
        {
            lock (this)
            {
                var toRemove = SelectedUsers.FirstOrDefault(usr => usr.Id == user.Id);
                if (toRemove != null)
                {
                    SelectedUsers.Remove(toRemove);
                    if (HighlightedSelectedUserEntry != null
                        && HighlightedSelectedUserEntry.Id == toRemove.Id)
                    {
                        HighlightedSelectedUserEntry = null;
                    }
                }
                else
                {
                    return;
                }
            }
            this.RaisePropertyChanged(() => UsernamePlaceHolder);
            this.RaisePropertyChanged(() => CanConfirm);
        }

        /// <summary>
        /// Works like backspace in a token field: the first press highlights the last chosen user,
        /// and the next press removes that highlighted user. With no users, it does nothing.
        /// </summary>
        public void BackKeyPress()
        {
            if (SelectedUsers.Count == 0)
            {
                //break
            }
            else if (HighlightedSelectedUserEntry == null)
            {
                HighlightedSelectedUserEntry = SelectedUsers[SelectedUsers.Count - 1];
            }
            else
            {
                RemoveUser(HighlightedSelectedUserEntry);
            }
        }


        public List<UserEntry> FilteredUsers { get; set; }

        public UserEntry HighlightedFilteredUserEntry
        {
            get { return _highlightedFilteredUserEntry; }
            set
            {
                if (_highlightedFilteredUserEntry != null)
                {
                    _highlightedFilteredUserEntry.IsHighlighted = false;
                }
                _highlightedFilteredUserEntry = value;
                if (_highlightedFilteredUserEntry != null)
                {
                    _highlightedFilteredUserEntry.IsHighlighted = true;
                }
            }
        }

        public bool ShouldShowFilterList
        {
            // The list is hidden while loading, even if results from an earlier search are still
            // present.
            get { return !this.FilterListLoading && this.FilteredUsers.Count > 0; }
        }

        public bool FilterListLoading
        {
            // Loading means a user search request reference is still held, for either back end.
            get { return _inFlightGetUserWS != null || _inFlightGetPAUserListWS != null; }
        }

        public ICommand FilteredUserClickCommand
        {
            get { return new MvxCommand<UserEntry>(FilteredUserClick); }
        }

        /// <summary>
        /// Picks the suggestion source. No query and no team gives an empty list. No query with a
        /// cached team list reuses it. Otherwise it clears the list and sends a new search through
        /// the PA or legacy service. Pending searches are always cancelled first, so an older
        /// response doesn't replace a newer query's results.
        /// </summary>
        private void RefreshFilterList()
        {

            //clear old results
            CancelFilterWS();

            // Both a blank query and a team without an Id land here, so the later paths can rely
            // on AssignedTeam.Id being set whenever Username is blank.
            if (string.IsNullOrWhiteSpace(Username) && AssignedTeam?.Id == null)
            {
                //no search query, no team, don't do anything, clear the filterContent list to no uses.
                FilteredUsers = new List<UserEntry>();
                this.HighlightedFilteredUserEntry = null;
                this.RaisePropertyChanged(() => FilteredUsers);
                this.RaisePropertyChanged(() => FilterListLoading);
                this.RaisePropertyChanged(() => ShouldShowFilterList);
                this.RaisePropertyChanged(() => EmptySuggestions);
                this.RaisePropertyChanged(() => EmptyUsernameAndSuggestions);
                return;
            }
            else if (string.IsNullOrWhiteSpace(Username) && _defaultFilteredUsers != null)
            {
                // The cache is only filled by a blank-query response, so it always holds the
                // team's member list.
                FilteredUsers = _defaultFilteredUsers;
                this.HighlightedFilteredUserEntry = null;
                this.RaisePropertyChanged(() => FilteredUsers);
                _inFlightGetUserWS = null;
                _inFlightGetPAUserListWS = null;
                this.RaisePropertyChanged(() => FilterListLoading);
                this.RaisePropertyChanged(() => ShouldShowFilterList);
                this.RaisePropertyChanged(() => EmptySuggestions);
                this.RaisePropertyChanged(() => EmptyUsernameAndSuggestions);
                return;
            }

            // Clears stale results right away so they don't show while the new request is pending.
            FilteredUsers = new List<UserEntry>();
            this.RaisePropertyChanged(() => FilteredUsers);

            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
            {
                UpdatePAUserList();
            }
            else
            {
                UpdateUserList();
            }

            // Raised after the send so views see the new in-flight request as loading.
            this.RaisePropertyChanged(() => FilterListLoading);
            this.RaisePropertyChanged(() => EmptySuggestions);
            this.RaisePropertyChanged(() => EmptyUsernameAndSuggestions);
            this.RaisePropertyChanged(() => ShouldShowFilterList);
        }

        /// <summary>
        /// A typed name searches all PA users. With no name, it lists the assigned PA team's
        /// members. With neither, it returns without sending anything.
        /// </summary>
        private void UpdatePAUserList()
        {
            if (!string.IsNullOrWhiteSpace(Username))
            {
                _inFlightGetPAUserListWS = new GetPAUserListWS()
                {
                    searchName = Username
                };

            }
            else if (AssignedTeam?.PATeamDC?.Id != null)
            {
                _inFlightGetPAUserListWS = new GetPATeamUserListWS()
                {
                    teamId = AssignedTeam.PATeamDC.Id
                };
            }
            else
            {
                return;
            }

            // On success, the callback replaces the suggestions and clears the in-flight
            // reference. On an error response nothing is changed, so the reference stays set and
            // FilterListLoading remains true until the next RefreshFilterList cancels it.
            _inFlightGetPAUserListWS.AddResponseCallback(response =>
            {
                if (!response.HasError)
                {
                    this.FilteredUsers = new List<UserEntry>(response.ResponseData.Select(paUser => new UserEntry(paUser)));
                    // A response to a blank query is the team member list, which is cached for
                    // later blank queries.
                    if (string.IsNullOrWhiteSpace(Username))
                    {
                        _defaultFilteredUsers = FilteredUsers;
                    }
                    this.HighlightedFilteredUserEntry = null;
                    this.RaisePropertyChanged(() => FilteredUsers);
                    _inFlightGetPAUserListWS = null;
                    this.RaisePropertyChanged(() => FilterListLoading);
                    this.RaisePropertyChanged(() => ShouldShowFilterList);
                    this.RaisePropertyChanged(() => EmptySuggestions);
                    this.RaisePropertyChanged(() => EmptyUsernameAndSuggestions);
                }
            });
            _inFlightGetPAUserListWS.Send();
        }

        /// <summary>
        /// Builds one legacy request: a name filter when a query is typed, a team filter when the
        /// query is blank or when TeamOnly. For example, with TeamOnly, team 7 and query "ann",
        /// both are sent, so only members of team 7 matching "ann" come back.
        /// </summary>
        private void UpdateUserList()
        {

            _inFlightGetUserWS = new GetUsersWS();

            if (!String.IsNullOrWhiteSpace(Username))
            {
                _inFlightGetUserWS.Filter = Username;
            }
            //sends team filter for an empty search query, or when reassigning within the team
            if (string.IsNullOrWhiteSpace(Username) || (TeamOnly && AssignedTeam?.Id != null))
            {
                // With a blank query, RefreshFilterList has already ensured that AssignedTeam.Id
                // has a value.
                _inFlightGetUserWS.TeamFilter = new List<int>() { AssignedTeam.Id.Value };
            }

            // Same handling as the PA callback: errors leave the list and the in-flight reference
            // untouched.
            _inFlightGetUserWS.AddResponseCallback(response =>
            {
                if (!response.HasError)
                {
                    this.FilteredUsers = new List<UserEntry>(response.ResponseData.Users.Select(user => new UserEntry(user)));
                    if (string.IsNullOrWhiteSpace(Username))
                    {
                        _defaultFilteredUsers = FilteredUsers;
                    }
                    this.HighlightedFilteredUserEntry = null;
                    this.RaisePropertyChanged(() => FilteredUsers);
                    _inFlightGetUserWS = null;
                    this.RaisePropertyChanged(() => FilterListLoading);
                    this.RaisePropertyChanged(() => ShouldShowFilterList);
                    this.RaisePropertyChanged(() => EmptySuggestions);
                    this.RaisePropertyChanged(() => EmptyUsernameAndSuggestions);
                }
            });
            _inFlightGetUserWS.Send();
        }

        /// <summary>
        /// Clearing Username re-runs the search, which falls back to the cached team list or to an
        /// empty list.
        /// </summary>
        private void FilteredUserClick(UserEntry user)
        {
            this.SelectUser(user);
            this.Username = "";
        }

        /// <summary>
        /// True only when there are no suggestions and also no query typed.
        /// </summary>
        public bool EmptyUsernameAndSuggestions
        {
            get
            {
                return EmptySuggestions && (string.IsNullOrWhiteSpace(Username));
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this is true in team mode, or when the list is
        /// empty and no request is pending.
        /// </summary>
        public bool EmptySuggestions => IsPickingTeam || (this.FilteredUsers.Count == 0) && !this.FilterListLoading;

        public string EmptySuggestionsText => Resources.Strings.UI_NO_MATCH_FOUND;
        /// <summary>
        /// Cancels whichever user search is pending and drops its reference, so FilterListLoading
        /// turns false until a new request is sent.
        /// </summary>
        private void CancelFilterWS()
        {
            if (this._inFlightGetUserWS != null)
            {
                this._inFlightGetUserWS.Cancel();
                this._inFlightGetUserWS = null;
                this.RaisePropertyChanged(() => FilterListLoading);
                this.RaisePropertyChanged(() => ShouldShowFilterList);
            }
            if (this._inFlightGetPAUserListWS != null)
            {
                this._inFlightGetPAUserListWS.Cancel();
                this._inFlightGetPAUserListWS = null;
                this.RaisePropertyChanged(() => FilterListLoading);
                this.RaisePropertyChanged(() => ShouldShowFilterList);
            }
        }

        /// <summary>
        /// Moves the keyboard highlight up one suggestion; moving up from the first entry clears
        /// the highlight. With nothing highlighted, it does nothing.
        /// </summary>
        public ICommand MoveUpSuggestionCommand
        {
            get
            {
                return new MvxCommand(() =>
                {

                    if (this.HighlightedFilteredUserEntry != null)
                    {
                        int hiLightIndex = this.FilteredUsers.IndexOf(this.HighlightedFilteredUserEntry);
                        if (hiLightIndex > 0)
                        {
                            this.HighlightedFilteredUserEntry = this.FilteredUsers[hiLightIndex - 1];
                        }
                        else
                        {
                            this.HighlightedFilteredUserEntry = null;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// With nothing highlighted, this highlights the first suggestion, or nothing if the list
        /// is empty. Otherwise it moves down one, staying put on the last entry.
        /// </summary>
        public ICommand MoveDownSuggestionCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (this.HighlightedFilteredUserEntry == null)
                    {
                        this.HighlightedFilteredUserEntry = this.FilteredUsers.FirstOrDefault();
                    }
                    else
                    {
                        int hiLightIndex = this.FilteredUsers.IndexOf(this.HighlightedFilteredUserEntry);
                        if (hiLightIndex < this.FilteredUsers.Count - 1)
                        {
                            this.HighlightedFilteredUserEntry = this.FilteredUsers[hiLightIndex + 1];
                        }
                    }
                });
            }
        }

        #endregion Users

        #region Team

        /// <summary>
        /// Within the current team, the label shows that team's name instead of the generic "Team"
        /// text.
        /// </summary>
        public string TeamText
        {
            get
            {
                if (TeamOnly && AssignedTeam != null)
                {
                    return AssignedTeam.Name;
                }
                return Resources.Strings.UI_TEAM;
            }
        }

        public string TeamSelectionText
        {
            get { return _theChosenTeam?.Name ?? ""; }
        }

        public string TeamSelectionHint
        {
            get { return Resources.Strings.UI_SELECT_A_TEAM; }
        }


        /// <summary>
        /// A team counts as chosen only in the free team-picking flow; with TeamOnly it is always
        /// false.
        /// </summary>
        public bool TeamSelected
        {
            get { return !TeamOnly && _theChosenTeam != null; }
        }

        /// <summary>
        /// Fetches all PA teams. A request already in flight makes this return at once, so only one
        /// download runs at a time.
        /// </summary>
        private void DownloadPATeamList()
        {
            if (_inflightPATeamsWs != null)
            {
                return;
            }
            _inflightPATeamsWs = new GetAllPATeamListWS();
            _inflightPATeamsWs.AddResponseCallback(response =>
            {
                if (!response.HasError)
                {
                    _teamList = response.ResponseData.Select(tdc => new Team() { PATeamDC = tdc }).ToList();
                    if (AssignedTeam != null)
                    {
                        // Uses Team's == comparison to find the current team, then moves it to the
                        // front of the list shown in the picker.
                        var selected = _teamList.FirstOrDefault(team => team == AssignedTeam);
                        if (selected != null) //put it to the front
                        {
                            _teamList.Remove(selected);
                            _teamList.Insert(0, selected);
                        }
                    }
                }
                // Cleared on both success and error, so a later ShowTeamList can try again.
                this._inflightPATeamsWs = null;
                // A token is still set only if the user waited on the progress dialog. Then the
                // dialog is closed and, on success, the picker opens. If the dialog was cancelled,
                // the list is only cached.
                if (!string.IsNullOrWhiteSpace(this._teamProgressDialogToken))
                {
                    this.CloseDialog(_teamProgressDialogToken);
                    this._teamProgressDialogToken = null;
                    if (!response.HasError)
                    {
                        this.ShowTeamList();
                    }
                }
            });
            _inflightPATeamsWs.Send();
        }

        /// <summary>
        /// Legacy counterpart of DownloadPATeamList. It requests teams with their members and user
        /// data through the field selectors, and it skips the call if one is already pending.
        /// </summary>
        private void DownloadTeamList()
        {
            if (_inflightTeamsWs != null)
            {
                return; //already in flight
            }
            _inflightTeamsWs = new GetTeamsWS()
            {
                MemberFields = "adminRights,memberRights,user",
                RoleFields = "none",
                TeamFields = "id,name,description,members",
                UserFields = "all",
            };
            _inflightTeamsWs.AddResponseCallback(response =>
            {
                if (!response.HasError)
                {
                    _teamList = response.ResponseData.TeamDCList.Select(tdc => new Team() { FormTeamDC = tdc }).ToList();
                    if (AssignedTeam != null)
                    {
                        var selected = _teamList.FirstOrDefault(team => team == AssignedTeam);
                        if (selected != null) //put it to the front
                        {
                            _teamList.Remove(selected);
                            _teamList.Insert(0, selected);
                        }
                    }
                }
                // Cleared whatever the outcome, so a failed download can be retried by opening the
                // picker again.
                this._inflightTeamsWs = null;
                if (!string.IsNullOrWhiteSpace(this._teamProgressDialogToken))
                {
                    this.CloseDialog(_teamProgressDialogToken);
                    this._teamProgressDialogToken = null;
                    if (!response.HasError)
                    {
                        this.ShowTeamList();
                    }
                }
            });
            _inflightTeamsWs.Send();
        }

        public ICommand ShowTeamListCommand
        {
            get { return new MvxCommand(ShowTeamList); }
        }

        /// <summary>
        /// Has three cases: while the download is pending, it makes sure a progress dialog is open
        /// and waits. When no list has been loaded yet, it opens a progress dialog and starts the
        /// download, whose callback calls this method again. Once teams are loaded, it shows the
        /// picker.
        /// </summary>
        private void ShowTeamList()
        {
            if (_inflightTeamsWs != null && _inflightPATeamsWs != null)
            {
                if (string.IsNullOrWhiteSpace(_teamProgressDialogToken))
                {
                    // Cancelling the dialog only drops the token; the request still completes and
                    // fills _teamList for the next open.
                    _teamProgressDialogToken = this.ShowProgressDialog("", "", result =>
                    {
                        //user canceled progress, thou still need to get the result of the in-flight networking layer cuz it can determine if token is still valid
                        _teamProgressDialogToken = null;
                    });
                }
                return;
            }
            // in-flight call is done, but _teams are not initialized
            if (_teamList == null)
            {
                // Also reached after a failed download, since _teamList stays null; each such open
                // starts a new request.
                _teamProgressDialogToken = this.ShowProgressDialog("", "", result =>
                {
                    _teamProgressDialogToken = null;
                });
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
                {
                    DownloadPATeamList();
                }
                else
                {
                    DownloadTeamList();
                }
                return;
            }
            // teams are available, let the user pick one
            base.DialogViewPresenter.ShowDialog(new TeamListPickerDialogViewModel
            {
                Title = Resources.Strings.UI_TEAM,
                Items = _teamList.Select(team =>
                {
                    return new TeamListPickerItem()
                    {
                        Guid = team.Guid,
                        ItemText = team.Name + ((team == AssignedTeam) ? " (" + Resources.Strings.UI_CURRENT_TEAM + ")" : ""),
                        IsSelected = _theChosenTeam == team
                    };
                }).ToList(),
            }, result =>
            {
                if (!result.IsCanceled)
                {
                    // Maps the picked Guid back to its Team. The notifications update the shown
                    // selection and let Confirm become enabled.
                    _theChosenTeam = _teamList.FirstOrDefault(team => team.Guid == result.SelectedItem.Guid);
                    this.RaisePropertyChanged(() => TeamSelectionText);
                    this.RaisePropertyChanged(() => CanConfirm);
                    this.RaisePropertyChanged(() => TeamSelected);
                }
            });
        }

        #endregion Team



        /// <summary>
        /// PA tasks take precedence. Legacy resumes count as having drafts if any has a DraftId.
        /// With no tasks at all, this is false.
        /// </summary>
        public bool HasDrafts
        {
            get
            {
                if (PATasks != null)
                {
                    return PATasks.Any(tk => tk.DraftId != null);
                }
                return WorkerResumes?.Any(wr => wr.DraftId != null) == true;
            }
        }

        /// <summary>
        /// The checkbox appears only when there is a draft and the settings allow keeping drafts;
        /// otherwise the keep-draft flag sent on confirm is false.
        /// </summary>
        public bool ShouldShowKeepDraftCheckbox
        {
            get
            {
                return HasDrafts && Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormsSupportKeepingDrafts;
            }
        }

        public bool ShouldHideKeepDraftCheckbox
        {
            get
            {
                return !ShouldShowKeepDraftCheckbox;
            }
        }

        public bool KeepDraft
        {
            get { return _keepDraft; }
            set
            {
                _keepDraft = value;
                this.RaisePropertyChanged(() => KeepDraft);
            }
        }

        public ICommand ToggleKeepDraftCommand
        {
            get { return new MvxCommand(() => { KeepDraft = !KeepDraft; }); }
        }

        /// <summary>
        /// Uses the plural wording whenever more than one task of either kind is being reassigned.
        /// </summary>
        public string KeepDraftText
        {
            get
            {
                if (WorkerResumes?.Count > 1 || PATasks?.Count > 1)
                {
                    return Resources.Strings.UI_KEEP_EXISTING_DRAFTS;
                }
                return Resources.Strings.UI_KEEP_EXISTING_DRAFT;
            }
        }

        public string CommentHint
        {
            get { return Resources.Strings.UI_COMMENT_OPTIONAL; }
        }

        /// <summary>
        /// User mode needs at least one chosen user. Team mode is ready when TeamOnly (AssignedTeam
        /// is the target) or when a team was picked.
        /// </summary>
        public bool CanConfirm
        {
            get { return IsPickingUser ? SelectedUsers.Count > 0 : (TeamOnly || _theChosenTeam != null); }
        }

        public ICommand ConfirmCommand
        {
            get { return new MvxCommand(this.Confirm); }
        }

        /// <summary>
        /// Does nothing unless CanConfirm holds, then hands off to the PA or legacy flow according
        /// to the same IsPA setting used for searches and team downloads.
        /// </summary>
        public void Confirm()
        {
            if (!CanConfirm)
            {
                return;
            }
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
            {
                PAConfirm();
            }
            else
            {
                LegacyConfirm();
            }
        }

        /// <summary>
        /// Builds a PA reassign operation, either to the chosen users' ids or to one team's id. It
        /// attaches a completion action that goes back only if at least one task succeeded, so a
        /// total failure keeps the screen open.
        /// </summary>
        public void PAConfirm()
        {
            ReassignTasksOperation operation;
            if (IsPickingUser)
            {
                var userGuids = new List<Guid>();
                // Each chosen user is expected to carry a PA user with an Id in this flow.
                userGuids.AddRange(SelectedUsers.Select(su => su.PAUser.Id.Value));
                operation = ReassignTasksOperation.ReassignTasksToUsers(PATasks.ToArray(), userGuids, Comment, ShouldShowKeepDraftCheckbox && KeepDraft);
            }
            else
            {
                Guid? teamId;
                // With TeamOnly, the task goes back to its current team; otherwise to the team
                // picked in the dialog.
                if (TeamOnly)
                {
                    teamId = AssignedTeam.PATeamDC.Id;
                }
                else
                {
                    teamId = _theChosenTeam.PATeamDC.Id;
                }
                operation = ReassignTasksOperation.ReassignTasksToTeam(PATasks.ToArray(), teamId, Comment, ShouldShowKeepDraftCheckbox && KeepDraft);
            }
            operation.CompleteAction = (oper) =>
            {
                if (oper.SuccessTasks != null && oper.SuccessTasks.Count > 0)
                {
                    //go back to Task list if there are any successful reassigned tasks
                    base.Back();
                }
            };
        }

        /// <summary>
        /// Legacy counterpart. It turns the choice into ApproverDC entries: one per user with sid
        /// and user id, or a single entry carrying only the team id. These are passed with the
        /// resumes, the comment and the effective keep-draft flag.
        /// </summary>
        public void LegacyConfirm()
        {
            var approvers = new List<ApproverDC>();
            if (IsPickingUser)
            {
                approvers.AddRange(SelectedUsers.Select(su => new ApproverDC()
                {
                    sid = su.User.Sid,
                    user_id = su.User.ID
                }));
            }
            else if (TeamOnly)
            {
                approvers.Add(new ApproverDC()
                {
                    team_id = AssignedTeam.Id,
                });
            }
            else
            {
                approvers.Add(new ApproverDC()
                {
                    team_id = _theChosenTeam.Id,
                });
            }

            // The keep-draft flag is only true when the checkbox was shown and left ticked.
            var operation = ReassignTasksOperation.ReassignTasks(WorkerResumes.ToArray(), approvers, Comment, ShouldShowKeepDraftCheckbox && KeepDraft);

            operation.CompleteAction = (oper) =>
            {
                // Navigation back happens only when some resumes were reassigned; if none
                // succeeded, the user stays on this screen.
                if (oper.SuccessResumes != null && oper.SuccessResumes.Count > 0)
                {
                    //go back to Task list if there are any successful reassigned tasks
                    base.Back();
                }
            };
        }
    }
}
