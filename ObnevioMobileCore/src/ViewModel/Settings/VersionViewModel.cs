/*
 * Supplies the labels and values for a version screen in settings: the server, web service, app
 * and forms versions, each paired with a flag that decides whether its row is shown. Values come
 * from the user settings manager, the context manager and the device utility on every access, so
 * they reflect the current login state rather than a snapshot. Prepare keeps the navigation
 * parameter until Initialize, which runs the base initialization first and then OldInit. A command
 * toggles developer mode and reports the new state.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Resources;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Commands;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.ViewModel.Settings
{
    /// <summary>
    /// Version viewmodel
    /// </summary>
    public class VersionViewModel : HomeViewModel, IMvxViewModel<ContentViewModelParameter>
    {
        private ContentViewModelParameter _parameter;

        public string Title
        {
            get
            {
                return Strings.UI_VERSION;
            }
        }

        public string VersionHeaderText
        {
            get
            {
                return Strings.UI_VERSION;
            }
        }

        public string ServerVersionText
        {
            get
            {
                return Strings.UI_OBNEVIO_SERVER;
            }
        }

        public string ServerVersion
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().ServerVersion;
            }
        }

        public bool IsServerVersionAvailable
        {
            get
            {
                // True only when the server context has no account ID, the repository is logged
                // in, and a non-blank server version is stored. If any one of these fails, the row
                // is hidden.
                return String.IsNullOrWhiteSpace(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AccountId)
                    && Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn
                    && !String.IsNullOrWhiteSpace(ServerVersion);
            }
        }

        public string WSVersionText
        {
            get
            {
                return Strings.UI_WEB_SERVICE;
            }
        }

        public string WSVersion
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().WSVersion;
            }
        }

        public bool IsWSVersionAvailable
        {
            get
            {
                // Although WSVersion has been set to LocalRepo when logged in, there is a scenario when server context is not logged in to a
                // server but LocalRepo contains a
                // WSVersion that does not correspond a logged-in server, in which case it should not be shown
                return String.IsNullOrWhiteSpace(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AccountId)
                    && Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedIn
                    && !String.IsNullOrWhiteSpace(WSVersion);
            }
        }

        public string AppVersionText
        {
            get
            {
                return Strings.UI_APPLICATION;
            }
        }

        public string AppVersion
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IDeviceUtil>().VersionString;
            }
        }

        public string FormsVersionText
        {
            get
            {
                return Strings.UI_FORMS_VERSION;
            }
        }

        public string FormsVersion
        {
            get
            {
                // Takes the first logged-in form server's settings. With no entries, the default
                // pair carries a null Value, which is turned into an empty string below.
                FormServerSettings formServerSettings = Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedInFormServers.FirstOrDefault().Value;
                if (formServerSettings == null)
                {
                    return "";
                }
                return formServerSettings.Version;
            }
        }

        public bool IsFormsVersionAvailable
        {
            get
            {
                // A blank version still hides the row, even when form servers are logged in.
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedInFormServers.Count > 0
                    && !String.IsNullOrWhiteSpace(FormsVersion);
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="navigationService">MvvmCross navigation service.</param>.
        public VersionViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
            IsSettingHighlighted = true;
        }     
        
        public void Prepare(ContentViewModelParameter parameter)
        {
            _parameter = parameter;
        }        

        /// <summary>
        /// Awaits the base initialization before OldInit, which receives the parameter kept by
        /// Prepare. MvvmCross calls Prepare first, so the parameter is set by then.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();
            OldInit(_parameter);
        }

        public ICommand ToggleDevelopCommand => new MvxCommand(() =>
        {
            // Flips the stored flag, then reads it back for the message: switching from off to on
            // shows "Enter Developer Mode", and from on to off shows "Exit Developer Mode".
            Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DeveloperMode = !Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DeveloperMode;
            ShowMessageDialog("Notice", (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DeveloperMode ? "Enter" : "Exit") + " Developer Mode", null);
        });
    }
}
