/*
 * Backs the settings screen with bindable properties and commands. Most toggles read and write
 * straight through to IUserSettingsManager and its LocalRepo on every access, and the label
 * properties return resource strings. The constructor builds the SSO repository and forms-server
 * pick lists and subscribes to two change events, which Dispose removes again. MvvmCross calls
 * Prepare before Initialize, so the stored parameter reaches OldInit. Commands open dialogs and
 * pass the outcome on to login, logout, switch or navigation operations. Because values are not
 * cached, a bound control only shows a change after RaisePropertyChanged fires for that property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Operation.SessionOperation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Obnevio.Mobile.Core.Util;
namespace Obnevio.Mobile.Core.ViewModel
{
    /// <summary>
    /// Implements IMvxViewModel&lt;ContentViewModelParameter&gt; so navigation can hand it a
    /// parameter. Nearly every property resolves its service from the IoC container on each read
    /// instead of keeping a copy, so a getter always reflects the stored setting at that moment.
    /// </summary>
    public class SettingsViewModel : HomeViewModel, IMvxViewModel<ContentViewModelParameter>
    {
        /// <summary>
        /// Set by Prepare and read once by Initialize; it stays null if Initialize runs without
        /// Prepare having been called.
        /// </summary>
        private ContentViewModelParameter _parameter;
        /// <summary>
        /// Resolved once, when the object is built, and used only by ShowFeedback; the other
        /// members resolve IDeviceUtil again on each use.
        /// </summary>
        private readonly IDeviceUtil _deviceUtil = Mvx.IoCProvider.Resolve<IDeviceUtil>();
        public string Title
        {
            get { return Strings.UI_SETTINGS; }
        }

        /// <summary>
        /// Mirrors HasLoggedIn, so the connection entry is shown once either a repository or a
        /// forms server is logged in.
        /// </summary>
        public bool ShouldShowConnection
        {
            get { return HasLoggedIn; }
        }

        /// <summary>
        /// The navigation service defaults to null and is handed to the base class unchanged.
        /// Repositories and FormsServers are only assigned inside the SSO branches below; in every
        /// other case they stay null, and bound views must cope with that.
        /// </summary>
        public SettingsViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
            if (HasLoggedInRepo)
            {
                // ContainsKey is checked before indexing, so a RepoName missing from
                // AllRepositories skips the block instead of throwing. The list is built only when
                // the current repository itself uses SSO. Example: current "A" with {A: SSO, B:
                // SSO, C: not SSO} gives entries A (selected) and B.
                if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AllRepositories.ContainsKey(Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName) && Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AllRepositories[Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName].UseSSO)
                {
                    // Only SSO repositories are listed, named by their dictionary key. IsSelected
                    // uses a case-insensitive match, so a stored name of "main" marks the entry
                    // keyed "Main" as current.
                    Repositories = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AllRepositories.Where(r => r.Value.UseSSO).Select(r => new SelectionEntry
                        {
                            Name = r.Key,
                            IsSelected = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName.Equals(r.Key, StringComparison.OrdinalIgnoreCase)
                    }).ToList();

                    // Each entry gets its own command. The foreach variable is fresh on each pass,
                    // so every closure switches to its own entry and not to the last one in the
                    // list.
                    foreach (var entry in Repositories)
                    {
                        entry.ChooseCommand = new MvxCommand(() =>
                        {
                            SwitchRepository(entry);
                        });
                    }
                }
            }

            if (HasLoggedInFormsServer)
            {
                // Same pattern as the repository list, keyed by the first logged-in forms server's
                // ServerUrl. The list exists only when that server is present in AllFormServers
                // and uses SSO.
                if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AllFormServers.ContainsKey(Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.ServerUrl) && Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AllFormServers[Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.ServerUrl].UseSSO)
                {
                    // Name holds the display name for the UI. Id keeps the dictionary key, which
                    // SwitchFormsServer passes on, so the switch does not depend on the display
                    // text. The selected flag compares the key with ServerUrl, ignoring case.
                    FormsServers = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AllFormServers.Where(f => f.Value.UseSSO).Select(f => new SelectionEntry
                    {
                        Name = f.Value.DisplayName,
                        Id = f.Key,
                        IsSelected = Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.ServerUrl.Equals(f.Key, StringComparison.OrdinalIgnoreCase)
                    }).ToList();
                    foreach (var entry in FormsServers)
                    {
                        entry.ChooseCommand = new MvxCommand(() =>
                        {
                            SwitchFormsServer(entry);
                        });
                    }
                }
            }

            // These handlers push change notifications for ShowDeveloperSection and
            // UploadAppLogsEnabled when the settings change outside this screen. Dispose removes
            // them again from the instances it resolves at that time.
            Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DeveloperModeChanged += OnDeveloperModeChanged;
            Mvx.IoCProvider.Resolve<ILogManager>().HasAppLogsChanged += OnUploadAppLogsEnabledChanged;
        }

        /// <summary>
        /// Only stores the parameter. Any work that needs it happens in Initialize, which MvvmCross
        /// runs after Prepare.
        /// </summary>
        public void Prepare(ContentViewModelParameter parameter)
        {
            _parameter = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            // Runs after base initialization has finished, so OldInit sees a fully initialized
            // base with the parameter saved in Prepare.
            base.OldInit(_parameter);
        }

        public override void Dispose()
        {
            // Unhooks the two handlers added in the constructor before base disposal, so the
            // shared services stop calling back into this instance.
            Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DeveloperModeChanged -= OnDeveloperModeChanged;
            Mvx.IoCProvider.Resolve<ILogManager>().HasAppLogsChanged -= OnUploadAppLogsEnabledChanged;
            base.Dispose();
        }

        public bool HasLoggedIn
        {
            get
            {
                // True when a repository is logged in, or when at least one forms server is.
                // Either one alone is enough.
                return HasLoggedInRepo || HasLoggedInFormsServer;
            }
        }

        public bool HasLoggedInRepo
        {
            get { return Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn; }
        }

        public string CurrentRepo
        {
            get { return Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName; }
        }

        public bool CanSwitchRepository
        {
            get { return false; }
        }

        public string SwitchRepositoryText
        {
            get { return Strings.UI_CHOOSE_A_REPOSITORY; }
        }
        /// <summary>
        /// A new command object is created on every read. It takes the SelectionEntry as its
        /// command parameter, whereas each entry's ChooseCommand captures its entry instead. Both
        /// paths end in SwitchRepository.
        /// </summary>
        public System.Windows.Input.ICommand SwitchRepositoryCommand
        {
            get
            {
                return new MvxCommand<SelectionEntry>(SwitchRepository);
            }
        }

        public string RepositoryText
        {
            get { return Strings.UI_REPOSITORY; }
        }

        public List<SelectionEntry> Repositories { get; set; }


        public bool HasLoggedInFormsServer
        {
            // Counts the logged-in forms servers, so an empty collection means false.
            get { return Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedInFormServers.Count > 0; }
        }

        public string CurrentFormsServer
        {
            get {
                // The null-conditional returns null when there is no first forms server, so the
                // binding receives null instead of an exception.
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings?.DisplayName; }
        }

        public bool CanSwitchFormsServer
        {
            get { return false; }
        }

        public string SwitchFormsServerText
        {
            get { return Strings.UI_CHOOSE_A_FORMS_SERVER; }
        }
        public System.Windows.Input.ICommand SwitchFormsServerCommand
        {
            get
            {
                // Built fresh on each read like SwitchRepositoryCommand, taking the entry as its
                // command parameter.
                return new MvxCommand<SelectionEntry>(SwitchFormsServer);
            }
        }

        public string FormsServerText
        {
            get { return Strings.UI_FORMS; }
        }

        public List<SelectionEntry> FormsServers { get; set; }

        public string UploadUsingWiFiText
        {
            get { return Strings.UI_UPLOAD_USING_WIFI_ONLY; }
        }

        public string AutoControlText
        {
            get { return Strings.MSG_AUTO_CONTROL_TEXT; }
        }

        public string UploadUsingWifiWarningText
        {
            get { return Strings.MSG_UPLOAD_USING_WIFI_ONLY_WARNING; }
        }

        public bool EnforceUploadUsingWifiOnly
        {
            // CanResolve guards the lookup, so this yields false on platforms with no
            // IAppConfigUtil registered instead of throwing.
            get { return Mvx.IoCProvider.CanResolve<IAppConfigUtil>() && Mvx.IoCProvider.Resolve<IAppConfigUtil>().UploadByWifi; }
        }

        public bool UploadUsingWifiOnly
        {
            // Enforcement is ORed in, so the switch reads true whenever the config requires Wi-Fi,
            // whatever the stored preference says.
            get { return EnforceUploadUsingWifiOnly || Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UploadUsingWifiOnly; }
            set
            {
                // The user preference is stored even while enforcement is on.
                // DefaultUpdateIsPaused runs after the write, so the upload queue manager is
                // called with the new value already saved.
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UploadUsingWifiOnly = value;
                Mvx.IoCProvider.Resolve<IUploadQueueManager>().DefaultUpdateIsPaused();
            }
        }

        public bool EnableTracking
        {
            get
            {
                // Reads and writes LocalRepo with no change notification, so the bound switch is
                // the only source of updates for this value here.
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.EventTrackingEnabled;
            }
            set
            {
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.EventTrackingEnabled = value;
            }
        }

        public bool UseStreamSearch
        {
            // Plain pass-through to LocalRepo. Whether the option is offered is decided separately
            // by ShowUseStreamSearch.
            get { return Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UseStreamSearch; }
            set { Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UseStreamSearch = value; }
        }

        public string EnableTrackingText
        {
            get { return Strings.UI_ENABLE_TRACKING; }
        }

        public string EnableTrackingNoteText
        {
            get { return Strings.UI_ENABLE_TRACKING_NOTE; }
        }

        public bool SaveToGallery
        {
            // Stored on IUserSettingsManager itself rather than on LocalRepo, unlike most toggles
            // in this class.
            get { return Mvx.IoCProvider.Resolve<IUserSettingsManager>().SaveToGallery; }
            set
            {
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().SaveToGallery = value;
            }
        }

        public bool UseBiometrics
        {
            // Read-only here. ToggleBiometrics and CheckBiometrics change it by writing
            // LocalRepo.UseBiometrics and then raising a change for this property.
            get { return Mvx.IoCProvider.Resolve<IUserSettingsManager>().UseBiometrics; }
        }
        public string UseStreamSearchTitle
        {
            get { return Strings.UI_TOP_SEARCH_RESULTS; }
        }
        public string UseStreamSearchText
        {
            get { return Strings.UI_USE_STREAMSEARCH; }
        }
        public string SaveToGalleryText
        {
            get { return Strings.UI_SAVE_TO_GALLERY; }
        }

        public string SaveToGalleryNoteText
        {
            get { return Strings.UI_SAVE_TO_GALLERY_NOTE; }
        }

        public string UseBiometricsText
        {
            // The text comes from IDeviceUtil.BiometricString with the key "TITLE", so the device
            // util supplies the wording rather than the Strings resources. ToggleBiometrics raises
            // a change for it after each attempt.
            get { return GetBiometricString("TITLE"); }
        }

        public string UseBiometricsNoteText
        {
            get { return GetBiometricString("NOTE"); }
        }

        public bool ShowToggleBiometrics
        {
            get
            {
                // All four conditions must hold. Example: a device with Touch ID, the LocalRepo
                // flag on and a logged-in user, but running in demo mode, gives false and the
                // switch is hidden.
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.ShowToggleBiometrics && !Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsDemoMode && (HasFaceID || HasTouchID) && IsLoggedIn;
            }
        }

        public bool HasFaceID
        {
            get
            {
                // Resolved on every read; no change notification is raised for it in this class.
                return Mvx.IoCProvider.Resolve<IDeviceUtil>().HasFaceID;
            }
        }

        public bool HasTouchID
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IDeviceUtil>().HasTouchID;
            }
        }

        public string GetBiometricString(string input)
        {
            // Passes the key straight to IDeviceUtil. The keys used in this class are TITLE, NOTE,
            // CHECK, ENTER_PASSWORD, OPTION_ENABLE, OPTION_DISABLE, BIOMETRICS_SIGN_OUT and
            // CLOUD_BIOMETRICS_SIGN_OUT.
            return Mvx.IoCProvider.Resolve<IDeviceUtil>().BiometricString(input);
        }

        public string SaveToExternalText
        {
            get { return Strings.UI_SAVE_TO_EXTERNAL_SETTING; }
        }

        public bool SaveToExternal
        {
            // UseDeviceExternalStorage is nullable. GetValueOrDefault shows an unset value as
            // false, while the setter always stores an explicit true or false.
            get { return Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UseDeviceExternalStorage.GetValueOrDefault(); }
            set { Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UseDeviceExternalStorage = value; }
        }
        public bool EnablePasscodeFeature
        {
            // Passcode controls are offered only to a logged-in user outside demo mode.
            get { return !Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsDemoMode && IsLoggedIn; }
        }
        public string PasscodeText
        {
            get { return Strings.UI_TURN_ON_PASSCODE; }
        }
        public bool UsePasscode
        {
            get { return Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UsePasscode; }
        }
        public bool PasscodeButtonEnabled
        {
            // False when the passcode is enforced. TogglePasscode returns straight away in that
            // case, so an enforced passcode cannot be switched from here.
            get { return !Mvx.IoCProvider.Resolve<IUserSettingsManager>().EnforcePasscode; }
        }
        public string ChangePasscodeText
        {
            get { return Strings.UI_CHANGE_PASSCODE; }
        }
        public string PasscodeNote
        {
            get { return Strings.UI_PASSCODE_NOTE; }
        }
        /// <summary>
        /// Each of these command properties builds a new MvxCommand on every read, so the command
        /// objects are not reused between bindings.
        /// </summary>
        public System.Windows.Input.ICommand TogglePasscodeCommand { get { return new MvxCommand(TogglePasscode); } }
        public System.Windows.Input.ICommand ChangePasscodeCommand { get { return new MvxCommand(ChangePasscode); } }
        /// <summary>
        /// Always returns true. It is raised only when a passcode dialog is canceled, which gives
        /// bound views a notification to react to in that case.
        /// </summary>
        public bool MessageCanceled { get { return true; } }
        public System.Windows.Input.ICommand ToggleBiometricsCommand { get { return new MvxCommand(ToggleBiometrics); } }

        /// <summary>
        /// Turning off happens at once, without any prompt. Turning on depends on how the last
        /// profile logged in: cloud logins, and LFDS logins while the server uses LFDS
        /// authentication, get a sign-out prompt instead. All other logins get a password prompt,
        /// then a login, then a terms dialog, then the device check.
        /// </summary>
        void ToggleBiometrics()
        {
            // The last login profile is loaded once, and this same object is changed and saved in
            // every branch, including in callbacks that run later.
            var profile = Mvx.IoCProvider.Resolve<ILoginProfileManager>().LastLoginProfile;
            if (UseBiometrics)
            {
                // Both the local setting and the profile flag are cleared, so neither store still
                // reports biometrics as on. The profile is saved after the toast is shown.
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UseBiometrics = false;
                profile.LoginWithBiometrics = false;
                RaisePropertyChanged(() => UseBiometrics);
                RaisePropertyChanged(() => UseBiometricsText);
                ShowToast(GetBiometricString("OPTION_DISABLE"), ToastType.Default);
                Mvx.IoCProvider.Resolve<ILoginProfileManager>().SaveLoginProfile(profile);
            }
            else
            {
                // For cloud logins biometrics are never turned on here. If the user accepts,
                // HasPromptedBiometrics is cleared and the user is logged out. The return keeps
                // this path from falling through to the password prompt.
                if(profile.LoginType == Model.BusinessLayer.LoginType.CloudLogin)
                {
                    Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog<MessageDialogResult>(
                    new MessageDialogViewModel
                    {
                        Title = Strings.UI_LOG_OUT,
                        Message = GetBiometricString("CLOUD_BIOMETRICS_SIGN_OUT"),
                        OKText = Strings.UI_LOG_OUT,
                    },
                    switchResult =>
                    {
                        if (!switchResult.IsCanceled)
                        {
                            // HasPromptedBiometrics is reset before LogOut runs, so the flag is
                            // already false by the time the logout operation executes.
                            Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasPromptedBiometrics = false;
                            LogOutOperation.LogOut();
                        }
                        // Raised whether the dialog was accepted or canceled. UseBiometrics is
                        // unchanged on this path, so bound controls re-read the stored value.
                        RaisePropertyChanged(() => UseBiometrics);
                        RaisePropertyChanged(() => UseBiometricsText);
                    });
                    return;
                }
                else if(profile.LoginType == Model.BusinessLayer.LoginType.LFDS && Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsUsingLfdsAuthentication)
                {
                    Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog<MessageDialogResult>(
                    new MessageDialogViewModel
                    {
                        Title = Strings.UI_LOG_OUT,
                        Message = GetBiometricString("BIOMETRICS_SIGN_OUT"),
                        OKText = Strings.UI_LOG_OUT,
                    },
                    switchResult =>
                    {
                        if (!switchResult.IsCanceled)
                        {
                            Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasPromptedBiometrics = false;
                            LogOutOperation.LogOut();
                        }
                        RaisePropertyChanged(() => UseBiometrics);
                        RaisePropertyChanged(() => UseBiometricsText);
                    });
                    return;
                }

                // The password the user types here is used both to run LogIn again and, once the
                // terms are accepted, to be stored encrypted on the profile.
                DialogViewPresenter.ShowDialog<TextboxDialogResult>(
                    new TextboxDialogViewModel
                    {
                        Title = GetBiometricString("TITLE"),
                        Message = GetBiometricString("ENTER_PASSWORD"),
                        Type = TextboxType.Password,
                    },
                    passwordResult =>
                    {
                        if (!passwordResult.IsCanceled)
                        {
                            // Works out which username and remember-me rule to use. Example: with
                            // one selected repository, RepoUsername is used (or Username if that
                            // is null) and the repository's DisableRememberMe applies. With no
                            // single repository but one forms server, FormsUsername is used.
                            // Otherwise Username is used and remember-me stays allowed.
                            var serverContext = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext;
                            var shouldShowRememberMe = true;
                            var username = profile.Username;
                            // The repository test comes first, so when exactly one repository and
                            // exactly one forms server are selected, the repository's settings
                            // win.
                            if (serverContext.SelectedRepositories.Count == 1)
                            {
                                // SelectedRepositories holds keys into AllRepositories, while
                                // SelectedFormServers holds objects whose Url is the key into
                                // AllFormServers.
                                var repository = serverContext.AllRepositories[serverContext.SelectedRepositories.First()];
                                shouldShowRememberMe = !repository.DisableRememberMe;
                                username = profile.RepoUsername ?? username;
                            }
                            else if (serverContext.SelectedFormServers.Count == 1)
                            {
                                var formServer = serverContext.AllFormServers[serverContext.SelectedFormServers.First().Url];
                                shouldShowRememberMe = !formServer.DisableRememberMe;
                                username = profile.FormsUsername ?? username;
                            }

                            // When the server disables remember-me, the profile's RememberMe is
                            // forced to false, so LogIn gets false for both the show flag and the
                            // value. Otherwise the stored RememberMe is passed unchanged.
                            if (!shouldShowRememberMe)
                            {
                                profile.RememberMe = shouldShowRememberMe;
                            }
                            // Only the last callback does any work. The (type, o) callback, which
                            // the switch operations below use for navigation, here finishes
                            // without using its arguments, and the two following callbacks are
                            // empty.
                            LogInOperation.LogIn(username, passwordResult.Text, shouldShowRememberMe, profile.RememberMe, profile.LoginWithBiometrics, profile.ShouldShowBiometricOptIn, async (type, o) =>
                            {
                                await Task.FromResult(0);
                            }, () => { }, () => { }, () =>
                            {
                                // The terms dialog is shown only when the profile's
                                // ShouldShowBiometricOptIn is set. When it is false, nothing
                                // further happens in this callback and biometrics are not turned
                                // on.
                                var shouldPromptTAC = profile.ShouldShowBiometricOptIn;
                                if (shouldPromptTAC)
                                {
                                    DialogViewPresenter.ShowDialog<MessageDialogResult>(
                                        new TACDialogViewModel
                                        {
                                            Title = Strings.UI_TERMS_CONDITIONS_TITLE,
                                            Message = Strings.MSG_TERMS_CONDITIONS_NOTE,
                                            OKText = Strings.UI_ACCEPT,
                                            CancelText = Strings.UI_CANCEL,
                                        },
                                        termsResult =>
                                        {
                                            if (!termsResult.IsCanceled)
                                            {

                                                // CheckBiometrics is asynchronous. The password is
                                                // encrypted and the profile saved right away, before
                                                // the device check reports. LoginWithBiometrics is
                                                // set on the same profile object, and the profile
                                                // saved again, when the check succeeds.
                                                CheckBiometrics(profile);
                                                // Only the encrypted form of the entered password is
                                                // put on the profile, using the profile's own IV
                                                // string, and the profile is then saved.
                                                profile.Password = SecurityUtil.Encrypt(passwordResult.Text, profile.GetIvString());
                                                Mvx.IoCProvider.Resolve<ILoginProfileManager>().SaveLoginProfile(profile);
                                                RaisePropertyChanged(() => UseBiometricsText);
                                            }
                                        });
                                }
                            });
                        }
                        // Raised whether the password prompt was canceled or not, so bound
                        // controls re-read the stored values. The enabled state itself is set
                        // later by the success callback in CheckBiometrics.
                        RaisePropertyChanged(() => UseBiometrics);
                        RaisePropertyChanged(() => UseBiometricsText);
                    });
            }
        }

        /// <summary>
        /// Runs the platform device authentication. Only the success callback changes state: it
        /// turns biometrics on in local settings and on the profile, saves the profile, then shows
        /// a toast. The last callback starts the check again with the same profile, so that path
        /// can repeat for as long as it is taken.
        /// </summary>
        private void CheckBiometrics(LoginProfile profile)
        {
            Mvx.IoCProvider.Resolve<ISecurityUtil>().DeviceAuthentication(
                        GetBiometricString("CHECK"),
                        () =>
                        {
                            // This runs on the same profile object that ToggleBiometrics saved
                            // with the encrypted password, so this second save keeps that password
                            // and adds the biometrics flag.
                            Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UseBiometrics = true;
                            profile.LoginWithBiometrics = true;
                            Mvx.IoCProvider.Resolve<ILoginProfileManager>().SaveLoginProfile(profile);
                            RaisePropertyChanged(() => UseBiometrics);
                            RaisePropertyChanged(() => UseBiometricsText);
                            ShowToast(GetBiometricString("OPTION_ENABLE"), ToastType.Default);
                        },
                        () =>
                        {

                        }, (error) =>
                        {

                        }, () =>
                        {

                        }, () =>
                        {
                            CheckBiometrics(profile);
                        });
        }

        /// <summary>
        /// Event-handler shaped wrapper for platform views. It ignores sender and e and just calls
        /// TogglePasscode.
        /// </summary>
        public void TogglePasscodeiOSAndroid(object sender, EventArgs e)
        {
            TogglePasscode();
        }

        public void TogglePasscode()
        {
            // An enforced passcode makes PasscodeButtonEnabled false, so both turning off and
            // turning on are blocked in that case.
            if (!PasscodeButtonEnabled)
            {
                return;
            }

            // Turn off passcode
            if (UsePasscode)
            {
                // Turning off needs confirmation. The message variant depends on EnforcePasscode,
                // read at the time the dialog is built.
                ShowMessageDialog(Strings.UI_CONFIRM,
                                    Mvx.IoCProvider.Resolve<IUserSettingsManager>().EnforcePasscode ? Strings.MSG_PASSCODE_TURN_OFF_WARNING_REMOVE : Strings.MSG_PASSCODE_TURN_OFF_WARNING,
                                    messagResult =>
                                    {
                                        if (!messagResult.IsCanceled)
                                        {
                                            // The flag is cleared only after the user accepts, and
                                            // then the three passcode properties are raised so the
                                            // switch and its texts refresh.
                                            Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UsePasscode = false;
                                            RaisePropertyChanged(() => PasscodeText);
                                            RaisePropertyChanged(() => UsePasscode);
                                            RaisePropertyChanged(() => PasscodeButtonEnabled);
                                            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().EnforcePasscode)
                                            {
                                                Mvx.IoCProvider.Resolve<IOfflineManager>().RemoveAllOfflineDocuments();
                                            }
                                        }
                                        else
                                        {
                                            RaisePropertyChanged(() => MessageCanceled);
                                        }
                                    }, true);
            }
            // Turn on passcode
            else
            {
                // Turning on opens the passcode setup dialog. Only IsCanceled is read from its
                // result; the flag is set to true only when setup completes.
                DialogViewPresenter.ShowDialog<PasscodeDialogResult>(
                    new PasscodeDialogViewModel(PasscodeDialogStyle.Setup)
                    {
                        Title = Strings.UI_PASSCODE
                    },
                    result =>
                    {
                        if (!result.IsCanceled)
                        {
                            Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UsePasscode = true;
                            RaisePropertyChanged(() => PasscodeText);
                            RaisePropertyChanged(() => UsePasscode);
                            RaisePropertyChanged(() => PasscodeButtonEnabled);
                        }
                        else
                        {
                            RaisePropertyChanged(() => MessageCanceled);
                        }
                    });
            }
        }

        /// <summary>
        /// Needs confirmation first, then the setup dialog. No flag changes here; when
        /// EnforcePasscode is set and the new passcode is completed, every offline document is
        /// removed.
        /// </summary>
        private void ChangePasscode()
        {
            ShowMessageDialog(Strings.UI_CONFIRM,
                                Mvx.IoCProvider.Resolve<IUserSettingsManager>().EnforcePasscode ? Strings.MSG_PASSCODE_CHANGE_WARNING_REMOVE : Strings.MSG_PASSCODE_CHANGE_WARNING,
                                messagResult =>
                                {
                                    if (!messagResult.IsCanceled)
                                    {
                                        DialogViewPresenter.ShowDialog<PasscodeDialogResult>(
                                            new PasscodeDialogViewModel(PasscodeDialogStyle.Setup)
                                            {
                                                Title = Strings.UI_CHANGE_PASSCODE
                                            },
                                            result =>
                                            {
                                                if (!result.IsCanceled && Mvx.IoCProvider.Resolve<IUserSettingsManager>().EnforcePasscode)
                                                {
                                                    Mvx.IoCProvider.Resolve<IOfflineManager>().RemoveAllOfflineDocuments();
                                                }
                                            });
                                    }
                                }, true);
        }

        public bool ShowAppLogLevel
        {
            // Decides whether the log-level row is shown. No change notification for it is raised
            // in this class.
            get { return Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.AppLoggingEnabled; }
        }

        public string AppLogLevelLabelText
        {
            get { return Strings.UI_APP_LOGGING_LEVEL; }
        }

        public string AppLogLevelText
        {
            // Shows the enum member name of the current level, and is refreshed together with
            // LogLevel after a change.
            get { return LogLevel.ToString(); }
        }

        public string UploadAppLogsText
        {
            get { return Strings.UI_UPLOAD_APP_LOG; }
        }

        public AppLogLevel LogLevel
        {
            get { return Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.LogLevel; }
            set { Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.LogLevel = value; }
        }

        /// <summary>
        /// The picker lists every AppLogLevel value, with the current one marked as selected. The
        /// choice is read back by parsing ItemText, which round-trips because each item's text is
        /// that value's ToString.
        /// </summary>
        public System.Windows.Input.ICommand ChangeAppLogLevel
        {
            get
            {
                return new MvxCommand(() =>
                {
                    DialogViewPresenter.ShowDialog<ListPickerDialogResult<ListPickerDialogItem>>(
                            new TextListPickerDialogViewModel
                            {
                                Title = Strings.UI_APP_LOGGING_LEVEL,
                                Items = Enum.GetValues(typeof(AppLogLevel)).Cast<AppLogLevel>().ToList().Select(level => new ListPickerDialogItem { ItemText = level.ToString(), IsSelected = level == LogLevel, ItemId = level.GetHashCode() }).ToList()
                            },
                            result =>
                            {
                                if (!result.IsCanceled)
                                {
                                    AppLogLevel newLevel;
                                    if (Enum.TryParse(result.SelectedItem.ItemText, out newLevel))
                                    {
                                        // Nothing is stored or raised when the same level is
                                        // picked again. Otherwise the level is saved, both
                                        // properties are raised, and the logger is updated.
                                        if (LogLevel != newLevel)
                                        {
                                            LogLevel = newLevel;
                                            RaisePropertyChanged(() => LogLevel);
                                            RaisePropertyChanged(() => AppLogLevelText);
                                            // The CanResolve guard means platforms without
                                            // INLogUtil only store the new level and do not apply
                                            // it to a running logger.
                                            if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                                            {
                                                Mvx.IoCProvider.Resolve<INLogUtil>().UpdateAppLogLevel(newLevel);
                                            }
                                        }
                                    }
                                }
                            });
                });
            }
        }

        public bool UploadAppLogsEnabled
        {
            // Kept current through the HasAppLogsChanged handler that the constructor subscribes.
            get { return Mvx.IoCProvider.Resolve<ILogManager>().HasAppLogs; }
        }

        public System.Windows.Input.ICommand UploadAppLogsCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    Mvx.IoCProvider.Resolve<ILogManager>().UploadAllLogs(true);
                });
            }
        }

        private void OnUploadAppLogsEnabledChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => UploadAppLogsEnabled);
        }

        public bool ShowDeveloperSection
        {
            // Kept current through the DeveloperModeChanged handler that the constructor
            // subscribes.
            get { return Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DeveloperMode; }
        }

        private void OnDeveloperModeChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => ShowDeveloperSection);
        }

        public string DeveloperTitle
        {
            get { return "Developer"; }
        }

        public string CloudUrlText
        {
            get { return "Cloud URL"; }
        }

        public string CloudUrl
        {
            get { return Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.CloudUrl; }
        }

        /// <summary>
        /// Lists LocalRepo.CloudUrls and marks the current CloudUrl as selected. ItemId is filled
        /// from the string hash, but the picked URL is read back from ItemText.
        /// </summary>
        public System.Windows.Input.ICommand ChangeCloudUrlCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    DialogViewPresenter.ShowDialog<ListPickerDialogResult<ListPickerDialogItem>>(
                            new TextListPickerDialogViewModel()
                            {
                                Title = "Pick cloud URL",
                                Items = Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.CloudUrls.Select(str => new ListPickerDialogItem { ItemText = str, IsSelected = str == CloudUrl, ItemId = str.GetHashCode() }).ToList()
                            },
                            result =>
                            {
                                if (!result.IsCanceled)
                                {
                                    // The picked URL is stored, and then the last login profile,
                                    // if one exists, has its CustomerId set to null; a null
                                    // profile is skipped.
                                    Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.CloudUrl = result.SelectedItem.ItemText;
                                    var profile = Mvx.IoCProvider.Resolve<ILoginProfileManager>().LastLoginProfile;
                                    if (profile != null)
                                    {
                                        profile.CustomerId = null;
                                    }
                                    RaisePropertyChanged(() => CloudUrl);
                                }
                            });
                });
            }
        }

        public string SegmentText
        {
            get { return Strings.UI_USE_SEGMENT; }
        }

        public bool SegmentEnabled
        {
            get { return Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SegmentEnabled; }
            set { Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SegmentEnabled = value; }
        }

        public string AutoLoadNextTaskTitle
        {
            get { return Strings.UI_AUTO_LOAD_NEXT_TASK; }
        }

        public string AutoLoadNextTaskText
        {
            get { return Strings.UI_AUTO_OPEN_NEXT_TASK_AFTER_CURRENT_COMPLETE; }
        }

        public bool AutoLoadNextTask
        {
            get { return Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.AutoLoadNextTask; }
            set { Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.AutoLoadNextTask = value; }
        }

        public bool ShowAutoLoadNextTask
        {
            get
            {
                // The auto-load option is tied to forms-server login only, so a repository-only
                // session hides it.
                return HasLoggedInFormsServer;
            }
        }

        public bool ShowUseStreamSearch
        {
                // Needs both a web service version of 10.2.0 or later, as the flag reports, and
                // HideSearchStreaming to be off.
                get { return Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1020AndUp && !Mvx.IoCProvider.Resolve<IUserSettingsManager>().HideSearchStreaming; }
        }

        public bool AutoSyncOfflineDocuments
        {
            get { return Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.AutoSyncOfflineDocuments; }
            set { Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.AutoSyncOfflineDocuments = value; }
        }

        public string AutoSyncOfflineDocumentsTitle
        {
            get { return Strings.UI_SYNC; }
        }

        public string AutoSyncOfflineDocumentsText
        {
            get { return Strings.AUTO_SYNC_OFFLINE; }
        }

        public string AutoRemoveOfflineFormsTitle
        {
            get { return Strings.UI_OUTDATED_SETTING; }
        }

        public string AutoRemoveOfflineFormsText
        {
            get {
                // Windows gets its own wording for this setting; every other platform uses the
                // shared string.
                if (BaseApp.Platform == PlatformType.Windows)
                {
                    return Strings.UI_AUTO_REMOVE_OFFLINE_FORM_SETTING_WIN;
                }
                return Strings.UI_AUTO_REMOVE_OFFLINE_FORM_SETTING;
            }
        }

        public bool AutoRemoveOfflineForms
        {
            get { return Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.AutoRemoveOfflineForms; }
            set { Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.AutoRemoveOfflineForms = value; }
        }
        public string AutoOfflineFormsTitle
        {
            get { return Strings.UI_SAVE_OFFLINE; }
        }

        public string AutoOfflineFormsText
        {
            get
            {
                // Same Windows-specific choice of text as AutoRemoveOfflineFormsText.
                if (BaseApp.Platform == PlatformType.Windows)
                {
                    return Strings.UI_AUTO_OFFLINE_FORM_SETTING_WIN;
                }
                return Strings.UI_AUTO_OFFLINE_FORM_SETTING;
            }
        }

        public bool AutoOfflineForms
        {
            get { return Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.AutoOfflineForms; }
            set { Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.AutoOfflineForms = value; }
        }

        public string HelpText
        {
            get { return Strings.UI_HELP; }
        }

        public string HelpHeaderText
        {
            get { return Strings.UI_HELP_CAP; }
        }

        public string FormsAndRepositoriesText
        {
            get { return Strings.UI_FORMS_AND_REPOSITORIES; }
        }

        public string MoreText
        {
            get { return Strings.UI_MORE; }
        }

        public string ConnectionText
        {
            get { return Strings.UI_CONNECTION; }
        }

        public string VersionText
        {
            get { return Strings.UI_VERSION; }
        }

        public string CopyrightText
        {
            get { return Strings.UI_COPYRIGHT; }
        }

        public string ThirdPartyText
        {
            get { return Strings.UI_THIRD_PARTY; }
        }

        public string InformationText
        {
            get { return Strings.UI_INFORMATION; }
        }

        public string SupportText
        {
            get { return Strings.UI_SUPPORT; }
        }

        public System.Windows.Input.ICommand MoreCommand
        {
            get
            {
                return new MvxCommand(() =>
               {
                   // The navigation commands below all follow this shape. Each copies this view
                   // model's HighlightedChildId, HighlightedGroupId and StackType into a new
                   // parameter for the target screen.
                   NavigatePublic<Obnevio.Mobile.Core.ViewModel.Settings.AboutViewModel, ContentViewModelParameter>(
                       new ContentViewModelParameter
                       {
                           HighlightedChildId = HighlightedChildId,
                           HighlightedGroupId = HighlightedGroupId,
                           StackType = StackType
                       });
               });
            }
        }

        public System.Windows.Input.ICommand ThirdPartyCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    NavigatePublic<Obnevio.Mobile.Core.ViewModel.Settings.ThirdPartyViewModel, ContentViewModelParameter>(
                        new ContentViewModelParameter
                        {
                            HighlightedChildId = HighlightedChildId,
                            HighlightedGroupId = HighlightedGroupId,
                            StackType = StackType
                        });
                });
            }
        }

        public string SendFeedbackString
        {
            get { return Strings.UI_SEND_FEEDBACK; }
        }

        public string GettingStartedString
        {
            get { return Strings.UI_GETTING_STARTED; }
        }

        public string HowToString
        {
            get { return Strings.UI_HOWTO; }
        }

        public string ForumString
        {
            get { return Strings.UI_ANSWERS; }
        }

        public string SupportSiteString
        {
            get { return Strings.UI_SUPPORT_SITE; }
        }

        public string PrivacyPolicyString
        {
            get { return Strings.UI_PRIVACY; }
        }

        public string ObnevioWebsiteString
        {
            get { return "vendor.example"; }
        }
        public System.Windows.Input.ICommand ShowFormsAndRepositoriesCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    
                });
            }
        }

        public System.Windows.Input.ICommand ShowHelpCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // On Windows, BackCommand runs before the documentation screen is opened;
                    // other platforms navigate directly.
                    if (BaseApp.Platform == PlatformType.Windows)
                    {
                        BackCommand.Execute(null);
                    }
                    NavigatePublic<Obnevio.Mobile.Core.ViewModel.Help.DocumentationViewModel, ContentViewModelParameter>(
                         new ContentViewModelParameter
                         {
                             HighlightedChildId = HighlightedChildId,
                             HighlightedGroupId = HighlightedGroupId,
                             StackType = StackType
                         });
                });
            }
        }

        public System.Windows.Input.ICommand ShowConnectionCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    NavigatePublic<Obnevio.Mobile.Core.ViewModel.Settings.ConnectionViewModel, ContentViewModelParameter>(
                        new ContentViewModelParameter
                        {
                            HighlightedChildId = HighlightedChildId,
                            HighlightedGroupId = HighlightedGroupId,
                            StackType = StackType
                        });
                });
            }
        }

        public System.Windows.Input.ICommand ShowVersionCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    NavigatePublic<Obnevio.Mobile.Core.ViewModel.Settings.VersionViewModel, ContentViewModelParameter>(
                        new ContentViewModelParameter
                        {
                            HighlightedChildId = HighlightedChildId,
                            HighlightedGroupId = HighlightedGroupId,
                            StackType = StackType
                        });
                });
            }
        }

        public System.Windows.Input.ICommand ShowCopyrightCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    NavigatePublic<Obnevio.Mobile.Core.ViewModel.Settings.CopyrightViewModel, ContentViewModelParameter>(
                        new ContentViewModelParameter
                        {
                            HighlightedChildId = HighlightedChildId,
                            HighlightedGroupId = HighlightedGroupId,
                            StackType = StackType
                        });
                });
            }
        }

        public System.Windows.Input.ICommand SendFeedbackCommand
        {
            get
            {
                return new MvxCommand(ShowFeedback);
            }
        }

        public System.Windows.Input.ICommand ForumCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // The external pages (forum, support site, privacy policy) all ask for
                    // confirmation first. A canceled dialog opens nothing.
                    DialogViewPresenter.ShowDialog<MessageDialogResult>(
                        new MessageDialogViewModel
                        {
                            Title = Strings.UI_LEAVE_THIS_APP,
                            Message = Strings.MSG_PROCEED_TO_ANSWERS
                        },
                        result =>
                        {
                            if (!result.IsCanceled)
                            {
                                ShowWebPage(BaseApp.ObnevioForumWebsite);
                            }
                        });
                });
            }
        }

        public System.Windows.Input.ICommand SupportSiteCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    DialogViewPresenter.ShowDialog<MessageDialogResult>(
                    new MessageDialogViewModel
                    {
                        Title = Strings.UI_LEAVE_THIS_APP,
                        Message = Strings.MSG_PROCEED_TO_SUPPORT_SITE
                    },
                    result =>
                    {
                        if (!result.IsCanceled)
                        {
                            ShowWebPage(BaseApp.ObnevioSupportSiteWebsite);
                        }
                    });
                });
            }
        }

        public System.Windows.Input.ICommand PrivacyPolicyCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    DialogViewPresenter.ShowDialog<MessageDialogResult>(
                    new MessageDialogViewModel
                    {
                        Title = Strings.UI_LEAVE_THIS_APP,
                        Message = Strings.MSG_PROCEED_TO_PRIVACY_POLICY
                    },
                    result =>
                    {
                        if (!result.IsCanceled)
                        {
                            ShowWebPage(BaseApp.ObnevioPrivacyPolicy);
                        }
                    });
                });
            }
        }

        public string ClearSpaceTitle
        {
            get { return Strings.UI_CLEAR_SPACE; }
        }

        public System.Windows.Input.ICommand ClearSpaceCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // The unused table size is measured once, before the prompt. The same value
                    // appears in both the prompt and the success message, so the message reports
                    // the size that was measured before deletion.
                    var diff = Mvx.IoCProvider.Resolve<IOfflineLookupManager>().GetUnusedTableSize();
                    DialogViewPresenter.ShowDialog<MessageDialogResult>(
                        new MessageDialogViewModel
                        {
                            Title = Strings.UI_CONFIRM,
                            Message = string.Format(Strings.UI_CLEAR_SPACE_PROMPT_FORMATTER, diff)
                        },
                        result =>
                        {
                            if (!result.IsCanceled)
                            {
                                // Deletion runs before the success message is built, and the
                                // message dialog gets a null callback, so closing it triggers
                                // nothing further.
                                Mvx.IoCProvider.Resolve<IOfflineLookupManager>().DeleteAllUnusedTables();
                                ShowMessageDialog(Strings.UI_DONE, string.Format(Strings.UI_CLEAR_SPACE_SUCCESS_FORMATTER, diff), null, false);
                            }
                        });;
                });
            }
        }

        protected override void ShowHelp()
        {
        }

        protected virtual void ShowFeedback()
        {
            // HTML support decides both the line break used inside versionInfo ("<br>" or a
            // newline) and which feedback template is used.
            var useHtml = Mvx.IoCProvider.Resolve<IComposeEmailTaskEx>().CanUseHtmlFormat;
            var versionInfo = "";
            versionInfo += Strings.UI_VERSION_APPLICATION_PROMPT + Mvx.IoCProvider.Resolve<IDeviceUtil>().VersionString + (useHtml ? "<br>" : "\n");
            // Server version lines are added only when the server context has no AccountId. Each
            // line also needs its login state and a non-blank version. Example: AccountId empty, a
            // repository logged in with ServerVersion set, and no forms servers gives the app line
            // followed by the repository server line.
            if (string.IsNullOrWhiteSpace(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AccountId))
            {
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedIn && !string.IsNullOrWhiteSpace(Mvx.IoCProvider.Resolve<IUserSettingsManager>().WSVersion))
                {
                    versionInfo += Strings.UI_VERSION_MOBILE_SERVER_PROMPT + Mvx.IoCProvider.Resolve<IUserSettingsManager>().WSVersion + (useHtml ? "<br>" : "\n");
                }
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn && !string.IsNullOrWhiteSpace(Mvx.IoCProvider.Resolve<IUserSettingsManager>().ServerVersion))
                {
                    versionInfo += Strings.UI_VERSION_SERVER_PROMPT + Mvx.IoCProvider.Resolve<IUserSettingsManager>().ServerVersion + (useHtml ? "<br>" : "\n");
                }
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedInFormServers.Count > 0)
                {
                    // Count was checked above, so FirstOrDefault returns a real entry; its Value
                    // can still be null, which the next line checks.
                    FormServerSettings formsSettings = Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedInFormServers.FirstOrDefault().Value;
                    if (formsSettings != null && !string.IsNullOrWhiteSpace(formsSettings.Version))
                    {
                        versionInfo += Strings.UI_VERSION_FORMS_SERVER_PROMPT + formsSettings.Version + (useHtml ? "<br>" : "\n");
                    }
                }
            }

            // The template receives the device name, OS version and the assembled version text,
            // taken from the IDeviceUtil cached when this object was built.
            ComposeEmail("feedback@vendor.example", null, Strings.UI_FEEDBACK, string.Format(useHtml ? Strings.UI_FEEDBACK_TEMPLATE_HTML : Strings.UI_FEEDBACK_TEMPLATE, _deviceUtil.DeviceName, _deviceUtil.OsVersion, versionInfo), useHtml);
        }

        protected override void ViewModelDidDisappear()
        {
            // Whenever the view disappears, this hands off to the base OnCloseView with both flags
            // false.
            OnCloseView(false, false);
        }

        protected void SwitchRepository(SelectionEntry entry)
        {
            // Picking the repository that is already current does nothing, so no dialog appears.
            if (entry.IsSelected)
            {
                return;
            }
            var message = string.Format(Strings.MSG_SWITCH_REPOSITORY_FORMATTER, entry.Name);
            // When documents are still waiting to upload, a different message is shown that
            // mentions the pending uploads before the user confirms.
            if (!Mvx.IoCProvider.Resolve<IUploadQueueManager>().AreAllDocumentsUploaded)
            {
                message = string.Format(Strings.MSG_SWITCH_REPOSITORY_WITH_UPLOAD_FORMATTER, entry.Name);
            }

            DialogViewPresenter.ShowDialog<MessageDialogResult>(
                new MessageDialogViewModel
                {
                    Title = Strings.UI_SWITCH_REPOSITORY,
                    Message = message
                },
                result =>
                {
                    if (!result.IsCanceled)
                    {
                        // Switches by entry.Name, which holds the AllRepositories key. Any
                        // navigation request the operation makes is passed to
                        // NavigatePublicWithTypeCast.
                        SwitchRepositoryOperation.SwitchToRepository(entry.Name, (type, o) =>
                        {
                            NavigatePublicWithTypeCast(type, o, null);
                        });
                    }
                });
        }

        protected void SwitchFormsServer(SelectionEntry entry)
        {
            // Picking the forms server that is already current does nothing, so no dialog appears.
            if (entry.IsSelected)
            {
                return;
            }
            // Unlike the repository switch, this does not check the upload queue, so the message
            // is always the same.
            var message = string.Format(Strings.MSG_SWITCH_FORMS_SERVER_FORMATTER, entry.Name);

            DialogViewPresenter.ShowDialog<MessageDialogResult>(
                new MessageDialogViewModel
                {
                    Title = Strings.UI_SWITCH_FORMS_SERVER,
                    Message = message
                },
                result =>
                {
                    if (!result.IsCanceled)
                    {
                        // Switches by entry.Id, the AllFormServers key, not by the display name.
                        // Navigation requests are forwarded the same way as in SwitchRepository.
                        SwitchFormsServerOperation.SwitchToFormsServer(entry.Id, (type, o) =>
                        {
                            NavigatePublicWithTypeCast(type, o, null);
                        });
                    }
                });
        }
    }
}
