/*
 * Drives uploads from a share extension. The constructor resets offline authentication, registers
 * this instance with the extension service and restores the stored login. It then either starts a
 * background check of the server session or marks login as pending. The user picks a destination:
 * a repository folder when logged in, or an offline folder after offline authentication. The view
 * calls CheckCanSave and then SaveDocument, which either creates an offline file or uploads
 * online, depending on the document. The online path awaits the uploader's outcome through a
 * TaskCompletionSource completed by uploader events or a status callback.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.TaskManager;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Util;

using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Network.Session;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Core.ViewModel.Login;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Obnevio.Mobile.Core.ViewModel.Upload
{
    public class ShareExtensionViewModel : BaseViewModel
    {
        private bool _checkingLoginStatus;

        private FileEntity _offlineFolder;
        private Entry _repositoryFolder;

        public ShareExtensionViewModel(IMvxNavigationService navService = null) : base(navService)
        {
            // Offline authentication starts false for every new instance, so the first offline
            // action in a session prompts again.
            Mvx.IoCProvider.Resolve<IOfflineManager>().Authenticated = false;
            // This registers the instance with the extension service, replacing whichever instance
            // was set before.
            Mvx.IoCProvider.Resolve<IExtensionService>().SharedShareExtensionViewModel = this;
            Mvx.IoCProvider.Resolve<IUserSettingsManager>().RestoreLoginInformation();

            if (LoggedIn)
            {
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().DefaultTemplateID = 0;
                // The destination starts at the repository root entry. LocationConfigurationTitle
                // compares against this same reference to show the all-files label.
                _repositoryFolder = Mvx.IoCProvider.Resolve<IContextManager>().RootEntry;

                // The task is not awaited, so the constructor returns while the server check runs,
                // and CheckingLoginStatus reports the check to the view.
                CheckLoginStatusAsync();
            }
            else
            {
                // PendingLogin raises no change notification; SaveActionText picks it up when the
                // view next reads it.
                PendingLogin = true;
            }
        }

        public bool CheckingLoginStatus
        {
            get
            {
                return _checkingLoginStatus;
            }
            set
            {
                _checkingLoginStatus = value;
                RaisePropertyChanged(() => CheckingLoginStatus);
            }
        }

        private async Task CheckLoginStatusAsync()
        {
            CheckingLoginStatus = true;
            // With ShouldShowAlert set to false, a failed check ends the repository login without
            // an alert.
            IsLoggedInWS wsObj = new IsLoggedInWS()
            {
                ShouldShowAlert = false,
            };
            bool wsError = await wsObj.SendAsync();
            // SendAsync returns true on error. Either an error or a false response clears the
            // repository login, and UpdateLoginInformation then refreshes the bound labels.
            if (wsError || !wsObj.ResponseData)
            {
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn = false;
                UpdateLoginInformation();
            }
            else
            {
                // The flag is cleared on the main thread because the view binds to it and this
                // code runs after an await.
                InvokeOnMainThread(() => { CheckingLoginStatus = false; });
            }
        }

        public string CancelText
        {
            get
            {
                return Strings.UI_CANCEL;
            }
        }

        public string SaveText
        {
            get
            {
                return Strings.UI_UPLOAD;
            }
        }

        public string LoginText
        {
            get
            {
                return Strings.UI_LOG_IN;
            }
        }

        public string SaveActionText
        {
            get
            {
                // While login is pending, the main action reads as login instead of upload.
                if (PendingLogin)
                {
                    return LoginText;
                }
                return SaveText;
            }
        }

        public string Title
        {
            get
            {
                return Strings.UI_EXPORT_TO_OBNEVIO;
            }
        }

        public bool PendingLogin { get; set; }

        public string PendingLoginText
        {
            get
            {
                return Strings.UI_SIGN_IN_TO_SELECT_REPOSITORY;
            }
        }

        public ICommand LoginCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Opens onboarding with HideForms set.
                    NavigatePublic<OnBoardingViewModel, LoginParameter>(new LoginParameter
                    {
                        HideForms = true,
                    });
                });
            }
        }

        /// <summary>
        /// Resets the default template, clears PendingLogin and raises every login-dependent
        /// notification on the main thread, because it is reached from the async check.
        /// </summary>
        public void UpdateLoginInformation()
        {
            Mvx.IoCProvider.Resolve<IUserSettingsManager>().DefaultTemplateID = 0;
            PendingLogin = false;
            InvokeOnMainThread(() =>
            {
                CheckingLoginStatus = false;
                RaisePropertyChanged(() => LoginStatus);
                RaisePropertyChanged(() => LocationConfigurationTitle);
                RaisePropertyChanged(() => LoggedIn);
                RaisePropertyChanged(() => SaveActionText);
            });
        }

        public bool LoggedIn
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn;
            }
        }

        public string LoginStatus
        {
            get
            {
                if (LoggedIn)
                {
                    return Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoDisplayName;
                }
                return Strings.UI_OFFLINE;
            }
        }

        public ICommand SwitchCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // When logged out, the command does nothing.
                    if (LoggedIn)
                    {
                        NavigatePublic<SwitchRepositoryViewModel>();
                    }
                });
            }
        }

        public ICommand ChangeLocationCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    if (LoggedIn)
                    {
                        // Opens a picker listing at the currently selected repository folder,
                        // showing both folders and documents.
                        NavigatePublic<FolderListingViewModel, EntryListingViewModelParameter>(new EntryListingViewModelParameter()
                        {
                            ListingID = Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry.FolderListing.GetListingID(_repositoryFolder.Entity.EntryID),
                            IsPickerMode = true,
                            ShowDocument = true,
                            ShowFolder = true,
                        });

                    }
                    else
                    {
                        // The offline prompt runs at most once per successful authentication. A
                        // failed or cancelled prompt returns without navigating, and the flag
                        // stays false.
                        if (!Mvx.IoCProvider.Resolve<IOfflineManager>().Authenticated)
                        {
                            if (await RunOfflineAuthenticationAsync())
                            {
                                Mvx.IoCProvider.Resolve<IOfflineManager>().Authenticated = true;
                            }
                            else
                            {
                                return;
                            }
                        }
                        NavigatePublic<OfflineFileListingViewModel, OfflineFileListingViewModelParameter>(new OfflineFileListingViewModelParameter
                        {
                            ParentId = OfflineParentId,
                            IsPickerMode = true,
                        });
                    }
                });
            }
        }

        public string LocationConfigurationTitle
        {
            get
            {
                if (LoggedIn)
                {
                    // The root is found by reference, and a null folder or name also falls back to
                    // the all-files label.
                    if (_repositoryFolder == Mvx.IoCProvider.Resolve<IContextManager>().RootEntry)
                    {
                        return Strings.UI_ALL_FILES;
                    }
                    return _repositoryFolder?.Entity?.Name ?? Strings.UI_ALL_FILES;
                }
                else
                {
                    // When logged out, the title is the chosen offline folder's name, or the
                    // default offline folder label if none has been picked.
                    if (OfflineFolder != null)
                    {
                        return OfflineFolder.Name;
                    }
                    return Strings.UI_OBNEVIO_OFFLINE_FOLDER;
                }
            }
        }

        public FileEntity OfflineFolder
        {
            get
            {
                return _offlineFolder;
            }
            set
            {
                _offlineFolder = value;
                RaisePropertyChanged(() => OfflineFolder);
                RaisePropertyChanged(() => LocationConfigurationTitle);
            }
        }

        public int OfflineParentId
        {
            get
            {
                // With no offline folder chosen, 0 is used as the parent ID.
                return OfflineFolder?.EntryID ?? 0;
            }
        }

        public Entry RepositoryFolder
        {
            get
            {
                return _repositoryFolder;
            }
            set
            {
                _repositoryFolder = value;
                RaisePropertyChanged(() => RepositoryFolder);
                RaisePropertyChanged(() => LocationConfigurationTitle);
            }
        }

        public int RepositoryParentId
        {
            get
            {
                // With no repository folder, 0 is used as the parent ID.
                return RepositoryFolder?.Entity.EntryID ?? 0;
            }
        }

        /// <summary>
        /// Online, saving needs document-creation rights on the chosen folder and the Import
        /// feature; if either is missing, an access-denied error is shown and false returned.
        /// Offline, it authenticates first if that has not been done.
        /// </summary>
        public async Task<bool> CheckCanSave()
        {
            if (LoggedIn)
            {
                // A null folder counts as having no right to create documents.
                if ((RepositoryFolder?.CanCreateDocument ?? false) && Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasFeature(FeatureRight.Import))
                {
                    return true;
                }

                ShowError(Strings.MSG_ACCESS_DENIED);
                return false;
            }
            
            if (!Mvx.IoCProvider.Resolve<IOfflineManager>().Authenticated)
            {
                if (await RunOfflineAuthenticationAsync())
                {
                    Mvx.IoCProvider.Resolve<IOfflineManager>().Authenticated = true;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        public Task SaveDocument(NewDocument newDocument)
        {
            // The route follows the document's own IsOfflineFile flag, not the current login
            // state.
            if (newDocument.IsOfflineFile)
            {
                return SaveOfflineDocument(newDocument, OfflineParentId);
            }
            else
            {
                return SaveOnlineDocument(newDocument, RepositoryParentId);
            }
        }

        private async Task<FileEntity> SaveOfflineDocument(NewDocument newDocument, int folderId)
        {
            var manager = Mvx.IoCProvider.Resolve<IOfflineFileManager>();

            // The document name is replaced by the manager's suggestion for this folder before the
            // file is created.
            string suggestedName = manager.GetSuggestedName(folderId, newDocument.DocumentName, false);
            
            newDocument.DocumentName = suggestedName;
            FileEntity newfile = null;
            // A document without an edoc is stored as an image file built from its images;
            // otherwise the edoc is stored as a document file.
            if (!newDocument.HasEdoc)
            {
                // Each image is cast to IProcessedImage; an element that is not one throws
                // InvalidCastException.
                List<IProcessedImage> images = newDocument.Images.Select(i => (IProcessedImage)i).ToList();
                newfile = await manager.CreateImageFileWithImagesAsync(folderId, newDocument.DocumentName, images);
            }
            else
            {
                newfile = manager.CreateDocumentFile(folderId, newDocument.DocumentName, newDocument.Edoc);
            }
            return newfile;
        }

        private async Task SaveOnlineDocument(NewDocument newDocument, int folderid)
        {
            // With autoRename set, the server returns a name that is free under the document's
            // LocationFolder.
            NewFolderNameSuggestionWS newFolderNameWsObj = new NewFolderNameSuggestionWS()
            {
                RequestData = new NewFolderNameSuggestionRequest()
                {
                    parentFolderID = newDocument.LocationFolder.Entity.EntryID,
                    newFolderName = newDocument.DocumentName,
                    autoRename = true
                }
            };
            bool wsError = await newFolderNameWsObj.SendAsync();
            // If the name request fails, nothing is uploaded and the returned task still completes
            // normally.
            if (!wsError)
            {
                newDocument.DocumentName = newFolderNameWsObj.ResponseData.NewFolderNameSuggestion;
                newDocument.Metadata.Changed = false;

                await newDocument.Uploader.InitUploaderAsync();

                // Turns the uploader's callbacks into something that can be awaited; the first
                // outcome reported completes it and disposes the uploader.
                TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
                newDocument.Uploader.DocumentCreationError += (sender, args) =>
                {
                    tcs.SetResult(false);
                    newDocument.Uploader.Dispose();
                };
                // Async uploaders report through StatusUpdateFunc. An error cancels the task and
                // completes false, a progress of exactly 100 completes true, and other statuses
                // are ignored. Other uploaders signal success through DocumentCreationSucceed.
                if (newDocument.Uploader is NewDocumentAsyncUploader)
                {
                    ((newDocument.Uploader as NewDocumentAsyncUploader)).StatusUpdateFunc = async status =>
                    {
                        if (!string.IsNullOrEmpty(status.Error))
                        {
                            status.CancelTaskCommand?.Execute(null);
                            tcs.SetResult(false);
                            newDocument.Uploader.Dispose();
                            await Task.FromResult(false);
                        }
                        else if (status.Progress == 100)
                        {
                            tcs.SetResult(true);
                            newDocument.Uploader.Dispose();
                            await Task.FromResult(true);
                        }
                    };
                }
                else
                {
                    newDocument.Uploader.DocumentCreationSucceed += (sender, args) =>
                    {
                        tcs.SetResult(true);
                        newDocument.Uploader.Dispose();
                    };
                }
                // Saved only once the handlers are attached, so a quick result still reaches them.
                newDocument.Uploader.Save();
                // The true or false outcome is awaited but not passed on; the caller's task only
                // signals that the upload ended.
                await tcs.Task;
            }
        }
    }
}
