/*
 * Backs the quick-launch widget, whose commands start a new document from photos or the camera,
 * open offline documents, import from a cloud storage service or open online forms. Each entry
 * point first checks login state through IUserSettingsManager, resolved from the IoC container.
 * When the repository is not logged in, document creation goes through OpenOfflineThen, which
 * applies the local passcode rules and shows the offline listing before running the follow-up
 * navigation. A cloud import requests an import token from the server, then builds a web address
 * carrying upload and return links and opens it with ShowWebPage. Construction publishes messages
 * asking any open camera or photo picker to close.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Core.ViewModel.Upload;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using static Obnevio.Mobile.Core.Resources.Strings;

namespace Obnevio.Mobile.Core.ViewModel
{
    public class WidgetViewModel : BaseViewModel
    {
        public string NewEdocTitle
        {
            get
            {
                return UI_EDOC_TITLE;
            }
        }

        /// <summary>
        /// Every getter builds a new command object. The cloud import commands take the destination
        /// folder id as their int argument.
        /// </summary>
        public ICommand NewPhotoCommand
        {
            get
            {
                return new MvxCommand(NewPhoto);
            }
        }

        public ICommand NewCameraCommand
        {
            get
            {
                return new MvxCommand(NewCamera);
            }
        }

        public ICommand OpenOfflineCommand
        {
            get
            {
                return new MvxCommand(OpenOffline);
            }
        }

        public ICommand NewOneDriveCommand
        {
            get
            {
                return new MvxCommand<int>(NewOneDrive);
            }
        }

        public ICommand NewOneDriveBusinessCommand
        {
            get
            {
                return new MvxCommand<int>(NewOneDriveBusiness);
            }
        }

        public ICommand NewGoogleDriveCommand
        {
            get
            {
                return new MvxCommand<int>(NewGoogleDrive);
            }
        }

        public ICommand OpenOnlineFormsCommand
        {
            get
            {
                return new MvxCommand(OpenOnlineForms);
            }
        }

        /// <summary>
        /// Returns the folder a new document should go into. That is the current folder when the
        /// folder stack has entries, otherwise the root entry, and 0 when the repository is not
        /// logged in.
        /// </summary>
        int GetCurrentFolderId()
        {
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn)
            {
                int parentFolderId = Mvx.IoCProvider.Resolve<IContextManager>().RootEntry.Entity.EntryID;
                if (!Mvx.IoCProvider.Resolve<IContextManager>().FolderStackEmpty)
                {
                    parentFolderId = Mvx.IoCProvider.Resolve<IContextManager>().CurrentFolder.Entity.EntryID;
                }
                return parentFolderId;
            }
            return 0;
        }

        void NewPhoto()
        {
            // Wrapped in a closure so that the suggested name and folder id are read when it runs.
            // For offline use, that is after the passcode check has passed and the offline listing
            // is shown.
            Action action = () =>
            {
                NavigatePublic<AlbumListViewModel, NewDocumentViewModelRequest>(new NewDocumentViewModelRequest
                {
                    FromWidget = true,
                    IsOfflineFile = !Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn,
                    SuggestedName = Mvx.IoCProvider.Resolve<IOfflineFileManager>().GetSuggestedName(GetCurrentFolderId(), UI_NEW_DOCUMENT, isDirectory: false),
                    ParentFolderId = GetCurrentFolderId()
                });
            };
            // Offline users go through OpenOfflineThen, so the album listing opens on top of the
            // offline documents, and only if the passcode checks pass. Logged-in users navigate
            // straight away.
            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn)
            {
                OpenOfflineThen(action);
            }
            else
            {
                action();
            }
        }


        void NewCamera()
        {
            Mvx.IoCProvider.Resolve<INLogUtil>().Info("Acme WidgetViewModel NewCamera() going to NavigatePublic<CameraViewModel ContextManager.IsAppStarted : " + ContextManager.IsAppStarted.ToString(), "");
            Action action = () =>
            {
                // Navigation to the camera view model happens only inside the
                // EnsureCameraPermission callback.
                EnsureCameraPermission(() =>
                {
                    NavigatePublic<CameraViewModel, NewDocumentViewModelRequest>(new NewDocumentViewModelRequest
                    {
                        FromWidget = true,
                        IsOfflineFile = !Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn,
                        SuggestedName = Mvx.IoCProvider.Resolve<IOfflineFileManager>().GetSuggestedName(GetCurrentFolderId(), UI_NEW_DOCUMENT, isDirectory: false),
                        ParentFolderId = GetCurrentFolderId()
                    });
                });
            };
            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn)
            {
                OpenOfflineThen(action);
            }
            else
            {
                action();
            }
        }

        void OpenOffline()
        {
            OpenOfflineThen();
        }

        /// <summary>
        /// Starts an external import into the given folder. The token is read from the response
        /// only when SendAsync returns false; otherwise null is returned, and the callers then stop
        /// without opening a page.
        /// </summary>
        async Task<string> BeginImport(int parentFolderId)
        {
            var wsObj = new Network.Upload.BeginExternalImportWS()
            {
                RequestData = new Network.Upload.BeginExternalImportRequest()
                {
                    folderId = parentFolderId
                },
                ShouldShowAlert = true
            };

            //begin external import
            if (await wsObj.SendAsync() == false)
            {
                return wsObj.ResponseData.ImportToken;
            }
            return null;
        }

        async Task<string> GetCISUrl(string importToken, CloudImportType type, int parentFolderId)
        {
            var globalizationString = "";
            // Globalization and account query parameters are added only for cloud connections.
            // Each one is appended as an escaped "&name=value" pair and skipped when empty, so a
            // failed settings request just leaves out language, locale and timezone.
            if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud)
            {
                //get string for language, locale and timezone
                var language = "";
                var locale = "";
                var timezone = "";

                var webRequest = new Network.GetAcsGlobalizationSettingsWS();
                await webRequest.SendAsync();
                if (!webRequest.HasError)
                {
                    language = webRequest.ResponseData.EffectiveLanguage;
                    locale = webRequest.ResponseData.EffectiveLocale;
                    timezone = webRequest.ResponseData.EffectiveTimeZone;
                }

                var userId =Mvx.IoCProvider.Resolve<IUserSettingsManager>().PAUserId;

                var custId = Mvx.IoCProvider.Resolve<ILoginProfileManager>().LastLoginProfile.CustomerId;

                globalizationString = (string.IsNullOrEmpty(language) ? "" : $"&language={Uri.EscapeDataString(language)}") +
                    (string.IsNullOrEmpty(locale) ? "" : $"&locale={Uri.EscapeDataString(locale)}") +
                    (string.IsNullOrEmpty(timezone) ? "" : $"&timezone={Uri.EscapeDataString(timezone)}") +
                    (string.IsNullOrEmpty(userId) ? "" : $"&userId={Uri.EscapeDataString(userId)}") +
                    (string.IsNullOrEmpty(custId) ? "" : $"&accountId={Uri.EscapeDataString(custId)}");
            }

            string providerType = "";
            // Maps the import type to a path segment of the import service. Any value other than
            // the two named cases falls back to OneDrive.
            switch (type)
            {
                case CloudImportType.OneDriveBusiness:
                    providerType = "OneDriveBusiness";
                    break;
                case CloudImportType.GoogleDrive:
                    providerType = "GoogleDrive";
                    break;
                case CloudImportType.OneDrive:
                default:
                    providerType = "OneDrive";
                    break;
            }
            var baseUrl = $"{Network.BaseWebService.CloudImportServiceUri}Home/{providerType}/Browse";

            //append uploadLink
            var fileUploadWS = new Network.Upload.FileUploadWS();
            var uri = new Uri(fileUploadWS.RealServerUri, fileUploadWS.ServiceRelativePath);
            // The upload link points at the file upload service with the token as a query
            // parameter. For example, token "abc" gives "{upload uri}?importToken=abc".
            var upload = $"{uri}?importToken={Uri.EscapeDataString(importToken)}";

            //append returnLink
            //iphone client: {upload service uri}?importToken={ImportToken}&action=return
            //android client: lfmobile://CISUpload/index?token={ImportToken}&folderId={FolderId}
            string returnString;
            // The return link depends on the platform. On iOS it goes back through the upload
            // service with action=return; on other platforms it uses the lfmobile app scheme with
            // the token and folder id. Both links are then escaped as whole values, so their own
            // query strings survive inside the final address.
            if (BaseApp.Platform == PlatformType.iOS)
            {
                returnString = $"{uri}?importToken={Uri.EscapeDataString(importToken)}&action=return";
            }
            else
            {
                returnString = $"lfmobile://CISUpload/index?token={Uri.EscapeDataString(importToken)}&folderId={parentFolderId}";
            }

            //create patron URL
            return baseUrl + $"?UploadLink={Uri.EscapeDataString(upload)}" + $"&ReturnLink={Uri.EscapeDataString(returnString)}" + globalizationString;
        }

        /// <summary>
        /// The three import entry points differ only in the CloudImportType they pass, and none of
        /// them shows a page when no token comes back.
        /// </summary>
        async void NewOneDrive(int parentFolderId)
        {
            var importToken = await BeginImport(parentFolderId);
            if (!string.IsNullOrWhiteSpace(importToken))
            {
                var patronUrl = await GetCISUrl(importToken, CloudImportType.OneDrive, parentFolderId);
                ShowWebPage(patronUrl);
            }
        }

        async void NewOneDriveBusiness(int parentFolderId)
        {
            var importToken = await BeginImport(parentFolderId);
            if (!string.IsNullOrWhiteSpace(importToken))
            {
                var patronUrl = await GetCISUrl(importToken, CloudImportType.OneDriveBusiness, parentFolderId);
                ShowWebPage(patronUrl);
            }
        }

        async void NewGoogleDrive(int parentFolderId)
        {
            var importToken = await BeginImport(parentFolderId);
            if (!string.IsNullOrWhiteSpace(importToken))
            {
                var patronUrl = await GetCISUrl(importToken, CloudImportType.GoogleDrive, parentFolderId);
                ShowWebPage(patronUrl);
            }
        }

        /// <summary>
        /// The shared gate for offline access. The optional action runs right after the offline
        /// listing is shown, and never when the passcode requirement blocks access.
        /// </summary>
        public void OpenOfflineThen(Action action = null)
        {
            //if passcode is enforced but not setup
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.EnforcePasscode &&
                !Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UsePasscode)
            {
                // A passcode required by policy but not yet set up blocks offline access entirely.
                // The error is shown, and neither the listing nor the action runs.
                ShowError(MSG_OFFLINE_PASSCODE_SETUP_NEEDED, null);
            }
            else
            {
                Action offlineAction = () =>
                {
                    ShowOfflineDocuments();
                    if (action != null)
                    {
                        action();
                    }
                };
                //if passcode is set, and on a device that supports authentication
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UsePasscode &&
                    BaseApp.Platform != PlatformType.WinPhone8)
                {
                    // Device authentication is tried first. The first callback runs the offline
                    // action, the second falls back to the app passcode dialog, the third shows
                    // the reported error and the last does nothing. On WinPhone8, or with no
                    // passcode in use, the offline action runs at once.
                    Mvx.IoCProvider.Resolve<ISecurityUtil>().DeviceAuthentication(UI_ACCESS_OFFLINE_DOCUMENTS,
                        offlineAction, () =>
                        {
                            RunPasscodeAuthentication(offlineAction);
                        }, (error) =>
                        {
                            ShowError(error, null);
                        }, () =>
                        {

                        });
                }
                else
                {
                    offlineAction();
                }
            }
        }

        /// <summary>
        /// Shows the passcode dialog and runs successAction only when the dialog result is not
        /// canceled.
        /// </summary>
        void RunPasscodeAuthentication(Action successAction = null)
        {
            DialogViewPresenter.ShowDialog<PasscodeDialogResult>(
                new PasscodeDialogViewModel(PasscodeDialogStyle.Authentication),
                (result) =>
                {
                    if (!result.IsCanceled)
                    {
                        if (successAction != null)
                        {
                            successAction();
                        }
                    }
                });
        }

        void ShowOfflineDocuments()
        {
            // Loads the offline listing for id 0 sorted by name, with all entries shown and the
            // first page requested. It then navigates to the local file listing, which uses the
            // same listing id.
            var listing = Mvx.IoCProvider.Resolve<IEntryListingManager>()
                .GetListing<Model.BusinessLayer.Listing.Entry.OfflineListing>(
                Model.BusinessLayer.Listing.Entry.OfflineListing.GetListingID(0), true, false, null, Model.BusinessLayer.Listing.Forms.SortType.Name_Asc_Repo);
            listing.ShowAllEntries = true;
            listing.DownloadPage(0);
            NavigatePublic<LocalFileListingViewModel, LocalFileListingViewModelParameter>(new LocalFileListingViewModelParameter
            {
                ParentId = Mvx.IoCProvider.Resolve<IOfflineFileManager>().RootDirectoryId,
                StackType = ViewModelStackType.OfflineFiles,
                HighlightedGroupId = HomeViewModel.OfflineFilesPosition.Item1,
                HighlightedChildId = HomeViewModel.OfflineFilesPosition.Item2,
                ListingID = Model.BusinessLayer.Listing.Entry.OfflineListing.GetListingID(0),
                ShowDocument = true
            });
        }

        void OpenOnlineForms()
        {
            // Closes any offline login view before the forms check runs.
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish<CloseOfflineLoginViewMessage>(new CloseOfflineLoginViewMessage(this));

            OpenOnlineFormsThen();
        }

        public void OpenOnlineFormsThen()
        {
            // If forms are already logged in, the form listing opens directly with the home menu's
            // forms position highlighted.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormLoggedIn)
            {
                NavigatePublic<FormListingViewModel, FormListingViewModelParameter>(new FormListingViewModelParameter
                {
                    StackType = ViewModelStackType.Forms,
                    HighlightedGroupId = HomeViewModel.OnlineFormsPosition.Item1,
                    HighlightedChildId = HomeViewModel.OnlineFormsPosition.Item2
                });
            }
            else
            {
                Mvx.IoCProvider.Resolve<ILoginProfileManager>().Title = UI_ALL_BP;
                Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish<CloseOfflineLoginViewMessage>(new CloseOfflineLoginViewMessage(this));
                // Stored on ILoginProfileManager for the offline login flow to run later. It reads
                // login state when it runs, not when it is assigned.
                Mvx.IoCProvider.Resolve<ILoginProfileManager>().OfflineLoggedInAction = () =>
                {
                    if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormLoggedIn)
                    {
                        Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish<CloseOfflineLoginViewMessage>(new CloseOfflineLoginViewMessage(this));

                        // Tasks are navigated to before forms, so the form listing is the last
                        // view opened.
                        NavigatePublic<TaskListingViewModel, TaskListingViewModelParameter>(new TaskListingViewModelParameter
                        {
                            StackType = ViewModelStackType.Tasks,
                            HighlightedGroupId = 0,
                            HighlightedChildId = 0
                        });

                        NavigatePublic<FormListingViewModel, FormListingViewModelParameter>(new FormListingViewModelParameter
                        {
                            StackType = ViewModelStackType.Forms,
                            HighlightedGroupId = HomeViewModel.OnlineFormsPosition.Item1,
                            HighlightedChildId = HomeViewModel.OnlineFormsPosition.Item2
                        });
                    }
                    else
                    {
                        // Without a forms login, a logged-in repository instead opens the root
                        // entry, with highlighting on the default context reset to 0.
                        if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn)
                        {
                            var context = Model.BusinessLayer.Context.DefaultContext;
                            context.HighlightGroupId = 0;
                            context.HighlightChildId = 0;
                            Operation.OpenEntryOperation.OpenEntry(
                            Mvx.IoCProvider.Resolve<IContextManager>().RootEntry,
                            context,
                            false,
                            (type, parameter) =>
                            {
                                NavigatePublicWithTypeCast<ContentViewModelParameter>(type, parameter);
                            });
                        }
                    }
                };
                // The callback is assigned before this login view is requested, and the view
                // highlights the forms position.
                ShowOfflineLoginViewModel(HomeViewModel.OnlineFormsPosition.Item1, HomeViewModel.OnlineFormsPosition.Item2, true);


                // Any onboarding view is also asked to close once the login view has been
                // requested.
                Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish<CloseOnBoardingViewMessage>(new CloseOnBoardingViewMessage(this));
            }
        }

        /// <summary>
        /// Creating this view model publishes close requests for any camera and photo picker views.
        /// </summary>
        public WidgetViewModel()
        {
            Messenger.Publish(new CameraCloseMessage(this));
            Messenger.Publish(new PhotoPickerCloseMessage(this));
        }
    }
}
