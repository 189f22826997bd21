/*
 * Gives a settings screen read-only connection details, each paired with a localized label. Every
 * value is fetched again on each get from services resolved through IoC (the context manager and
 * the user settings manager) or from the web service base URI. Nothing is cached and no change
 * notifications are raised, so a bound view shows whatever the services hold at the moment it
 * reads. As in the other settings screens, Prepare stores the parameter and Initialize passes it
 * to OldInit after base initialization.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.ViewModel;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.ViewModel.Settings
{
    public class ConnectionViewModel : HomeViewModel, IMvxViewModel<ContentViewModelParameter>
    {
        private ContentViewModelParameter _parameter;

        public string Title
        {
            get
            {
                return Resources.Strings.UI_CONNECTION;
            }
        }

        public string ConnectionHeaderText
        {
            get
            {
                return Resources.Strings.UI_CONNECTION;
            }
        }

        public string AccountIdText
        {
            get
            {
                return Resources.Strings.UI_ACCOUNT_ID;
            }
        }

        public string AccountId
        {
            get
            {
                // HasAccountId calls this getter again, so the server context is read twice for
                // one visibility check.
                return Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AccountId;
            }
        }

        public bool HasAccountId
        {
            get
            {
                // An ID made only of whitespace counts as absent, so "  " gives false, just as
                // null does.
                return !string.IsNullOrWhiteSpace(AccountId);
            }
        }

        public string ServerUrlText
        {
            get
            {
                return Resources.Strings.UI_SERVER;
            }
        }

        public string ServerUrl
        {
            get
            {
                // The shared static ServerUri is read as a full URI string each time the property
                // is accessed.
                return BaseWebService.ServerUri.ToString();
            }
        }

        public string FormUrlText
        {
            get
            {
                return Resources.Strings.UI_FORMS;
            }
        }

        public string FormUrl
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormUrl;
            }
        }

        public bool HasFormServer
        {
            get
            {
                // Each Has* flag comes straight from the settings manager, so the view's sections
                // follow the stored state rather than whether the matching text is empty.
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasFormServer;
            }
        }

        public string FormUsername
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormUsername;
            }
        }

        public bool HasRepository
        {
            get
            {
                // This reports whether a repository login is recorded, not whether a repository
                // name exists.
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn;
            }
        }

        public string RepositoryText
        {
            get
            {
                return Resources.Strings.UI_REPOSITORY;
            }
        }

        public string Repository
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().WrappedRepoName;
            }
        }

        public string UsernameText
        {
            get
            {
                return Resources.Strings.UI_USERNAME;
            }
        }

        public string Username
        {
            get
            {
                // In demo mode every '|' in the stored name is shown as '@', so "user|host"
                // displays as "user@host". Otherwise the name is shown unchanged.
                if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsDemoMode)
                {
                    return Mvx.IoCProvider.Resolve<IUserSettingsManager>().Username;
                }
                else
                {
                    return Mvx.IoCProvider.Resolve<IUserSettingsManager>().Username.Replace('|', '@');
                }
            }
        }

        public ConnectionViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
            IsSettingHighlighted = true;
        }

        public void Prepare(ContentViewModelParameter parameter)
        {
            _parameter = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            OldInit(_parameter);
        }
    }
}
