/*
 * Shows the repositories a user can switch to and moves on to a folder picker. The constructor
 * builds the list from the current repository: when it uses SSO, every SSO repository is listed
 * with the current one marked (names compared ignoring case); otherwise only the current
 * repository is listed. `SelectedRepository` keeps the entries' `IsSelected` flags in step with
 * the selection. Confirming the current repository opens the root folder listing in picker mode
 * directly. Picking another repository first asks for confirmation, then runs a
 * `SwitchRepositoryOperation` whose first view is that same listing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Operation.SessionOperation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Core.ViewModel
{
    public class SwitchRepositoryViewModel : ContentViewModel
    {

        /// <summary>
        /// One row of the list; `IsSelected` raises a change notification so the row's appearance
        /// follows the selection.
        /// </summary>
        public class RepositoryEntry : MvxNotifyPropertyChanged
        {
            public string RepositoryName { get; set; }

            public string RepositoryDisplayName { get; set; }

            private bool _isSelected;
            public bool IsSelected
            {
                get
                {
                    return _isSelected;
                }
                set
                {
                    _isSelected = value;
                    this.RaisePropertyChanged(() => IsSelected);
                }
            }
        }

        
        private RepositoryEntry _selectedRepository;
        /// <summary>
        /// Assigning through this property deselects the previous entry before selecting the new
        /// one, so it leaves at most one entry selected; null just clears the selection.
        /// </summary>
        public RepositoryEntry SelectedRepository
        {
            get
            {
                return _selectedRepository;
            }
            set
            {
                if (this._selectedRepository != null)
                {
                    this._selectedRepository.IsSelected = false;
                }
                this._selectedRepository = value;
                if (this._selectedRepository != null)
                {
                    this._selectedRepository.IsSelected = true;
                }
            }
        }

        public List<RepositoryEntry> Repositories { get; set; } = new List<RepositoryEntry>();

		public SwitchRepositoryViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
            // The current repository, found by `RepoName` in the server context, decides between
            // the SSO list and the single on-premises entry.
            if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AllRepositories[Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName].UseSSO)
            {
                // For SSO accounts
                Repositories.AddRange(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AllRepositories.Where(r => r.Value.UseSSO).Select(r => new RepositoryEntry()
                {
                    RepositoryName = r.Key,
                    RepositoryDisplayName = r.Key,
                    IsSelected = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName.Equals(r.Key, StringComparison.OrdinalIgnoreCase)
                }));

                // Picks the entry marked while building the list; null if no SSO repository name
                // matched the current one.
                this.SelectedRepository = this.Repositories.FirstOrDefault(r => r.IsSelected);
            }
            else
            {
                // For on prem
                Repositories.Add(new RepositoryEntry()
                {
                    RepositoryName = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName,
                    RepositoryDisplayName = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoDisplayName,
                    IsSelected = true
                });
                // The single on-premises entry is the selection.
                SelectedRepository = Repositories[0];
            }
		}

		public string Title { get { return Strings.UI_REPOSITORY_LIST; } }


		/// <summary>
		/// A new command is built on each read; tapping the already-selected entry does nothing.
		/// </summary>
		public ICommand SelectRepositoryCommand
		{
			get
			{
				return new MvxCommand<RepositoryEntry>((RepositoryEntry entry) =>
				{
                    if (entry.IsSelected)
                    {
                        return;
                    }
                    this.SelectedRepository = entry;
				});
			}
		}

		public string ConfirmText { get { return Strings.UI_NEXT; } }

		public ICommand ConfirmCommand
		{
			get
			{
				return new MvxCommand(() =>
				{
                    // With nothing selected, confirming simply goes back.
                    if (SelectedRepository == null)
                    {
                        Back();
                        return;
                    }
                   
                    // Check if right repo
                    if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName.Equals(SelectedRepository.RepositoryName, StringComparison.OrdinalIgnoreCase))
                    {
                        // The dialog names the target by its display name, while the switch itself
                        // uses `RepositoryName`.
                        var message = string.Format(Strings.MSG_SWITCH_REPOSITORY_FORMATTER, SelectedRepository.RepositoryDisplayName);
                        DialogViewPresenter.ShowDialog(new MessageDialogViewModel { Title = Strings.UI_SWITCH_REPOSITORY, Message = message }, result =>
                        {
                            // Cancelling leaves the list open and the current repository
                            // unchanged.
                            if (!result.IsCanceled)
                            {
                                // The operation's navigation requests are forwarded to
                                // `NavigatePublicWithTypeCast` with their view model type and
                                // parameter.
                                SwitchRepositoryOperation switchRepository = SwitchRepositoryOperation.SwitchToRepository(SelectedRepository.RepositoryName,
                                    (Type type, ContentViewModelParameter parameter) =>
                                    {
                                        NavigatePublicWithTypeCast(type, parameter);
                                    });
                                // After the switch, the share extension's login details are
                                // refreshed before the new repository's root folder opens in
                                // picker mode, showing documents and folders.
                                switchRepository.ShowFirstView = () =>
                                {
                                    Mvx.IoCProvider.Resolve<IExtensionService>().SharedShareExtensionViewModel?.UpdateLoginInformation();

                                    NavigatePublic<FolderListingViewModel, EntryListingViewModelParameter>(new EntryListingViewModelParameter
                                    {
                                        ListingID = FolderListing.GetListingID(Mvx.IoCProvider.Resolve<IContextManager>().RootEntry.Entity.EntryID),
                                        IsPickerMode = true,
                                        ShowDocument = true,
                                        ShowFolder = true
                                    });
                                };
                            }
                        });
                    }
                    else
                    {
                        // No change
                        NavigatePublic<FolderListingViewModel, EntryListingViewModelParameter>(new EntryListingViewModelParameter
                        {
                            ListingID = FolderListing.GetListingID(Mvx.IoCProvider.Resolve<IContextManager>().RootEntry.Entity.EntryID),
                            IsPickerMode = true,
                            ShowDocument = true,
                            ShowFolder = true
                        });
                    }
				});
			}
		}
    }
}
