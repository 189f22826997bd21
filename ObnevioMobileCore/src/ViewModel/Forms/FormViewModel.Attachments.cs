/*
 * Routes navigation requests from the form's web view, letting ordinary pages load and turning
 * app-specific URLs into native actions such as opening attachments, picking files, scanning
 * barcodes, opening maps, capturing signatures and reloading a worker resume. PageShouldLoad is
 * the gate: true lets the web view load the URL, false means the URL was handled here. File
 * uploads start in OpenFilePicker, go through a menu to one source (document, audio, photos,
 * camera, repository) and end in UploadFileToFormsAync, with field, org, uqid and the editing
 * index carried along. Shared state includes UrlPrefix, ResumeId, MainInstanceId, FormId,
 * LockMode, _signaturePending and the _uploadFileId counter.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Resources;
using MvvmCross;
using MvvmCross.Commands;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Net.Http;
using System.Windows.Input;
using MvvmCross.ViewModels;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Document;
using Obnevio.Mobile.Core.ViewModel.Upload;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using MvvmCross.Plugin.Network.Rest;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms.DataContract.PAForms;
using Obnevio.Mobile.Core.Model;
using Newtonsoft.Json.Linq;
using MvvmCross.Plugin.Messenger;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using ZXing.QrCode;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using static ZXing.Rendering.SvgRenderer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using MvvmCross.IoC;

namespace Obnevio.Mobile.Core.ViewModel.Forms
{
    public partial class FormViewModel : ContentViewModel, IMvxViewModel<FormViewModelParameter>
    {
	    /// <summary>
	    /// The checks run in a fixed order. The offline UrlPrefix is captured before pathAndQuery
	    /// is built from it. Custom schemes are tested before any path rule. The first rule that
	    /// matches decides the result.
	    /// </summary>
	    public bool PageShouldLoad(Uri uri)
		{
            // about: pages must load so that injected scripts and styles can run in them.
            if (uri.Scheme == "about")
            {
                //Need to load java script and css from about:blank
                return true;
            }

            string urlString = uri.ToString();

            //When PA logout reset url to login page to make login work 
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA && urlString.Equals(BaseWebService.FormsServerUri?.ToString() + "tasks"))
            {
                // For a PA user, arriving at the server's "tasks" page closes the form and cancels
                // the load.
                Back();
                return false;
            }

            //init Url prefix for offline forms
            if (IsOffline)
            {
                // Records the folder that holds the offline form page, so later URLs can be made
                // relative to it. For example "X/forms/12/index.html" gives the prefix
                // "X/forms/12/".
                if (urlString.EndsWith("index.html"))
                {
                    UrlPrefix = urlString.Substring(0, urlString.Length - "index.html".Length);
                }
                else if (urlString.EndsWith(newHtmlFileName))
                {
                    UrlPrefix = urlString.Substring(0, urlString.Length - newHtmlFileName.Length);
                }
            }

            // Stays empty when an offline URL lies outside UrlPrefix. Then none of the path rules
            // below match, and the URL loads unless it uses the lfmobile scheme.
            var pathAndQuery = "";

            if (IsOffline)
            {
                if (urlString.StartsWith(UrlPrefix))
                {
                    pathAndQuery = urlString.Substring(UrlPrefix.Length).ToLower();
                }
            }
            else
            {
                // Removes the leading segments and lowercases the rest. Segments[0] is "/" and
                // Segments[1] is the first folder, so "/forms/home/loading" becomes
                // "home/loading". Public-portal PA start forms have one more folder, so
                // "/p/site/form/submit" becomes "form/submit".
                pathAndQuery = Type == FormType.PAStart && PAProcess.IsPublicPortalProcess ?
                    uri.PathAndQuery.Substring((uri.Segments[0] + (uri.Segments.Length > 2 ? uri.Segments[1] + uri.Segments[2] : "")).Length).ToLower() :
                    uri.PathAndQuery.Substring((uri.Segments[0] + (uri.Segments.Length > 1 ? uri.Segments[1] : "")).Length).ToLower();
            }
            
            // lfmobile URLs go to UrlViewModel and are never loaded in the web view.
            if (uri.Scheme.StartsWith("lfmobile"))
            {
                new UrlViewModel().ProcessCustomUrl(urlString);
                return false;
            }

            // Offline forms are never posted. Modern forms just cancel the navigation, while
            // classic forms also report an unexpected forms error.
            if (IsOffline && pathAndQuery.StartsWith("form/submit", StringComparison.OrdinalIgnoreCase))
            {
                if (IsModernForm)
                {
                    return false;
                }
                else
                {
                    Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(Strings.MSG_UNEXPECTED_FORMS_ERROR);
                    return false;
                }
            }

            // The loading page is loaded, after LoadingUrlOpened has seen its URI.
            if (pathAndQuery.StartsWith("home/loading"))
            {
                LoadingUrlOpened(uri);
                return true;
            }

            // Both resumeId and instanceId must be present, or the form backs out. For example
            // "...home/mobiletasks?resumeId=ab&instanceId=42" sets ResumeId "ab" and
            // MainInstanceId 42. After RefreshWorkerResume finishes, the form becomes a
            // WorkerResume and reloads the avsubmission page for that step.
            if (pathAndQuery.StartsWith("home/mobiletasks"))
            {
                var match = new Regex(@"resumeId=([^&]+)", RegexOptions.IgnoreCase).Match(urlString);
                if (!match.Success)
                {
                    BackCommand.Execute(null);
                    return false;
                }
                ResumeId = match.Groups[1].Value;

                match = new Regex(@"instanceId=([^&]+)", RegexOptions.IgnoreCase).Match(urlString);
                if (!match.Success)
                {
                    BackCommand.Execute(null);
                    return false;
                }
                MainInstanceId = int.Parse(match.Groups[1].Value);

                RefreshWorkerResume(() =>
                {
                    Submitted = false;
                    Type = FormType.WorkerResume;
                    RaisePropertyChanged(() => CanShowInformation);

                    // The tick count makes every reload URL different. Refresh then asks the view
                    // to load Url.
                    Url = $"{BaseWebService.FormsServerUri}form/avsubmission?instanceId={MainInstanceId}&routingResumeId={ResumeId}&RemoveHead=true&t={DateTime.Now.Ticks}";
                    Refresh?.Invoke();
                });

                return false;
            }

            // Any page under "home/" other than the bare "home/" counts as finished: the form is
            // marked submitted and closed.
            if ((pathAndQuery.StartsWith("home/")) && pathAndQuery.Length > "home/".Length)
            {
                Submitted = true;
                BackCommand.Execute(null);
                return false;
            }

            // A start form redirected to approval takes its resume id from the text between
            // "form/approval/" and any '?'. For example "form/approval/77?x=1" gives "77". The id
            // is lowercased, since pathAndQuery is. MainInstanceId keeps whatever value it already
            // had.
            if (pathAndQuery.StartsWith("form/approval") && Type == FormType.Start)
            {
                var index = pathAndQuery.IndexOf('?');
                if (index < 0) index = pathAndQuery.Length;
                ResumeId = pathAndQuery.Substring("form/approval/".Length, index - "form/approval/".Length);

                RefreshWorkerResume(() =>
                {
                    Submitted = false;
                    Type = FormType.WorkerResume;
                    RaisePropertyChanged(() => CanShowInformation);

                    Url = $"{BaseWebService.FormsServerUri}form/avsubmission?instanceId={MainInstanceId}&routingResumeId={ResumeId}&RemoveHead=true&t={DateTime.Now.Ticks}";
                    Refresh?.Invoke();
                });

                return false;
            }

            // Only an exact match counts, so a submit URL carrying a query string is not marked
            // here. The page still loads after Submitted is set.
            if (pathAndQuery == "form/submit")
            {
                Submitted = true;
                return true;
            }

            if (pathAndQuery.StartsWith("opensignaturepad"))
            {
                OpenSignaturePadCommand.Execute(null);
                return false;
            }

            // Links to the download handlers are opened natively instead of in the web view.
            if (pathAndQuery.StartsWith("handlers/downloadsubmission.ashx") || pathAndQuery.StartsWith("handlers/downloadattachment.ashx") || pathAndQuery.StartsWith("bpm/api/a/temporaryfiles/getfile"))
            {
                OpenAttachment(urlString);
                return false;
            }

            // Pseudo URLs written by the form scripts are parsed for their parameters and then
            // cancelled.
            if (pathAndQuery.StartsWith("uploadattachment"))
            {
                ResolveUploadAttachmentUrl(urlString);
                return false;
            }

            if (pathAndQuery.StartsWith("scanbarcode"))
            {
                ResolveScanBarcodeUrl(urlString);
                return false;
            }

            if (pathAndQuery.StartsWith("openmap"))
            {
                ResolveOpenMapUrl(urlString);
                return false;
            }

            // Any other URL loads normally.
            return true;
        }

        /// <summary>
        /// Lock mode is offered only for offline forms that are not editing a saved offline
        /// submission.
        /// </summary>
        public bool ShowLockMode => IsOffline && !IsEditingOfflineSubmission;

        public bool LockMode { get; set; }

        /// <summary>
        /// The back button is hidden only when lock mode is both offered and switched on.
        /// </summary>
        public bool ShowBackButton => !LockMode || !ShowLockMode;

        /// <summary>
        /// A new command is built on every read. Switching lock mode either way needs
        /// authentication. With a passcode set, device authentication runs first and the passcode
        /// dialog is the fallback if that is cancelled. Without a passcode, a logged-in user must
        /// set one up, which also turns UsePasscode on; anyone else only sees a message.
        /// </summary>
        public ICommand ToggleLockModeCommand
        {
            get => new MvxCommand(() =>
            {
                // ShowBackButton is raised together with LockMode because it is computed from it.
                Action toggle = () =>
                {
                    LockMode = !LockMode;
                    RaisePropertyChanged(() => LockMode);
                    RaisePropertyChanged(() => ShowBackButton);
                };

                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UsePasscode)
                {
                    Action cancel = () =>
                    {
                        // The passcode entry is the fallback after device authentication is
                        // cancelled; the toggle happens only if this dialog is not cancelled too.
                        DialogViewPresenter.ShowDialog<PasscodeDialogResult>(new PasscodeDialogViewModel(PasscodeDialogStyle.Authentication), result =>
                        {
                            if (!result.IsCanceled)
                            {
                                toggle();
                            }
                        });
                    };

                    if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UsePasscode)
                    {

                        // On success the toggle runs; authentication errors are shown without
                        // changing the mode.
                        Mvx.IoCProvider.Resolve<ISecurityUtil>().DeviceAuthentication(Strings.UI_LOCK, toggle, cancel, error =>
                        {
                            ShowError(error, null);
                        });
                    }
                }
                else
                {
                    if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedIn)
                    {
                        var passcodeDialogViewModel = new PasscodeDialogViewModel(PasscodeDialogStyle.Setup);
                        passcodeDialogViewModel.Title = Strings.UI_SETUP_PASSCODE;

                        // Finishing setup both enables the passcode and performs the toggle, so
                        // lock mode is never on without a passcode.
                        DialogViewPresenter.ShowDialog<PasscodeDialogResult>(passcodeDialogViewModel, result =>
                        {
                            if (!result.IsCanceled)
                            {
                                Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UsePasscode = true;
                                toggle();
                            }
                        });
                    }
                    else
                    {
                        // The message has no cancel button and leaves lock mode unchanged.
                        DialogViewPresenter.ShowDialog<MessageDialogResult>(
                            new MessageDialogViewModel
                            {
                                Title = Strings.UI_PASSCODE,
                                Message = Strings.MSG_LOCK_FORM_SET_PASSCODE,
                                ShowCancel = false
                            });
                    }
                }
            });
        }

        public ICommand OpenSignaturePadCommand => new MvxCommand(OpenSignaturePad);

        protected void OpenSignaturePad()
        {
            // Marks that the next SignatureUpdateMessage answers this request; messages that
            // arrive without the mark are ignored.
            _signaturePending = true;
            this.NavigatePublic<SignatureViewModel, SignatureViewModelParameter>(new SignatureViewModelParameter { ReturnBytesData = true }, null);
        }

        /// <summary>
        /// The flag is cleared before the cancel check, so each request is handled at most once,
        /// even when the user cancels. Only the first signature is used.
        /// </summary>
        private void SignatureUpdateMessageReceived(SignatureUpdateMessage message)
        {
            if (!_signaturePending)
            {
                return;
            }
            _signaturePending = false;

            if (message.Canceled || message.Signatures == null || message.Signatures.Count < 1)
            {
                return;
            }
            if (EvaluateJavascriptAction != null)
            {
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
                {
                    // For PA, a 176×60 thumbnail is made on a background task before it is
                    // injected. Otherwise the full data URL goes straight into
                    // SaveSignatureJavascriptFormat.
                    Task.Run(async () =>
                    {
                        var thumbnail = await Mvx.IoCProvider.Resolve<IFormsUtil>().GenerateThumbnailAsync(message.Signatures[0].DataUrl, 176, 60);
                        EvaluateJavascriptAction(string.Format(SaveSignatureJavascriptFormat, thumbnail));
                    });
                }
                else
                {
                    EvaluateJavascriptAction(string.Format(SaveSignatureJavascriptFormat, message.Signatures[0].DataUrl));
                }
            }
        }

	    public void OpenAttachment(string url)
	    {
            // The URL itself is passed as Iv, so the cache request and the attachment viewer
            // receive the same value.
            var randomIv = url;

            var query = new Uri(url).Query.TrimStart(new[] { '?' });

            var parameters = Obnevio.Mobile.Core.Util.HttpUtility.ParseQueryString(query);

	        BaseWebService request;
            // There are three sources. Offline files are looked up in _offlineInstance by
            // offlineid (matched to CacheParam) or by aid (matched to FileId). Online files
            // already cached are opened from the decoded onlinecachepath. Anything else is
            // downloaded into the temp cache first.
            if (IsOffline)
            {
                FormInstanceEntity.FileInfo file = null;
                if (parameters.ContainsKey("offlineid"))
                {
                    var id = parameters["offlineid"];
                    file = _offlineInstance.Files.FirstOrDefault(f => f.CacheParam == id);
                }
                else if (parameters.ContainsKey("aid"))
                {
                    file = _offlineInstance.Files.FirstOrDefault(f => f.FileId.ToString() == parameters["aid"]);
                }

                // If no offline file matches, nothing opens and no message is shown. Submission
                // downloads are opened with DisableOpenIn.
                if (file != null)
                {
                    this.NavigatePublic<FormAttachmentViewModel, FormAttachmentViewModelParameter>(new FormAttachmentViewModelParameter { Path = file.LocalLocation, Iv = randomIv, DisableOpenIn = url.Contains("downloadsubmission.ashx"), PreserveFileAfterClose = true, IsOffline = IsOffline }, null);
                }
                return;
            }
            else if (parameters.ContainsKey("onlinecachepath"))
            {
                var path = parameters["onlinecachepath"];
                if (!string.IsNullOrEmpty(path))
                {
                    this.NavigatePublic<FormAttachmentViewModel, FormAttachmentViewModelParameter>(new FormAttachmentViewModelParameter { Path = Mvx.IoCProvider.Resolve<IStringUtil>().UrlDecode(path), Iv = randomIv,
                        DisableOpenIn = url.Contains("downloadsubmission.ashx"), PreserveFileAfterClose = true, IsOffline = IsOffline }, null);
                }
            }
            else
            {
                // The progress dialog is closed in both the success and the failure callback, so a
                // failed download leaves no dialog behind.
                var dialogToken = ShowProgressDialog();
                
                request = new BaseWebService
                {
                    AbsoluteUrl = url,
                };

                Mvx.IoCProvider.Resolve<IFileCacheManager>().RequestFile(new FileCacheRequest(-1, FileCacheType.Temp, url)
                {
                    HttpRequest = request,
                    NeedEncryption = Mvx.IoCProvider.Resolve<IUserSettingsManager>().EncryptEdoc,
                    Iv = randomIv,
                }, result =>
                {
                    CloseDialog(dialogToken);
                    this.NavigatePublic<FormAttachmentViewModel, FormAttachmentViewModelParameter>(new FormAttachmentViewModelParameter { Path = result.Path, Iv = randomIv, DisableOpenIn = url.Contains("downloadsubmission.ashx") }, null);
                }, _ =>
                {
                    CloseDialog(dialogToken);
                }, forceDownload: true);
            }
	    }

        /// <summary>
        /// The URL ends in field/uqid/formId, and modern forms add a trailing index segment.
        /// Classic ".../uploadattachment/Field7/u1/15" gives field "Field7", uqid "u1" and FormId
        /// 15. Modern ".../Field7/u1/15/2" gives the same plus idx 2. A non-numeric index leaves
        /// idx at 0, which means a new record. URLs with too few segments are ignored.
        /// </summary>
        public void ResolveUploadAttachmentUrl(string url)
        {
            var segments = url.Split(new[] { '/' });
            int indexOffset = IsModernForm ? 1 : 0;

            if (segments.Length < (indexOffset + 3))
            {
                return;
            }

            var field = segments[segments.Length - (indexOffset + 3)];
            int idx = 0;
            if (IsModernForm)
            {
                //get editing attachment index, 0 : new record
                int.TryParse(segments[segments.Length - 1], out idx);
            }

            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
            {
                // PA passes an empty uqid and leaves FormId as it is. The org is always "1".
                OpenFilePicker(field, "1", "", idx);
                return;
            }

            var uqid = segments[segments.Length - (indexOffset + 2)];
            FormId = int.Parse(segments[segments.Length - (indexOffset + 1)]);

            OpenFilePicker(field, "1", uqid, idx);
        }

        /// <summary>
        /// Builds the menu in order. The document item is always present; audio is added unless
        /// BaseApp.isPixelBook is set; photos is always added; camera only with a camera;
        /// repository only when logged in with the Export feature and exports not disabled. Each
        /// command captures field, org, uqid and idx, and the chosen command runs after the dialog
        /// closes.
        /// </summary>
        public void OpenFilePicker(string field, string org, string uqid, int idx = 0)
        {
            var items = new List<MenuListPickerDialogItem>
            {
                new MenuListPickerDialogItem
                {
                    ItemText = Strings.UI_NEW_EDOC,
                    ItemCommand = new MvxCommand(() => UploadDocument(field, org, uqid, idx))
                }
            };
            if (!BaseApp.isPixelBook)
            {
                items.Add(new MenuListPickerDialogItem
                {
                    ItemText = Strings.UI_RECORD_AUDIO,
                    ItemCommand = new MvxCommand(() => this.RecordAudio(field, org, uqid, idx))
                });
            }
            items.Add(new MenuListPickerDialogItem
            {
                ItemText = Strings.UI_NEW_PHOTO,
                ItemCommand = new MvxCommand(() => UploadFromPhotos(field, org, uqid, idx))
            });

            if (Mvx.IoCProvider.Resolve<IDeviceUtil>().HasCamera)
            {
                items.Add(new MenuListPickerDialogItem
                {
                    ItemText = Strings.UI_NEW_CAMERA,
                    ItemCommand = new MvxCommand(() => UploadFromCamera(field, org, uqid, idx))
                });
            }

            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn
                && Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasFeature(FeatureRight.Export)
                && !Mvx.IoCProvider.Resolve<IUserSettingsManager>().DisableExports)
            {
                items.Add(new MenuListPickerDialogItem
                {
                    ItemText = Strings.UI_PICK_FROM_REPOSITORY,
                    ItemCommand = new MvxCommand(() => UploadFromRepository(field, org, uqid, idx))
                });
            }
            
            DialogViewPresenter.ShowDialog<ListPickerDialogResult<MenuListPickerDialogItem>>(new MenuListPickerDialogViewModel {
                Title = Strings.UI_CHOOSE_FILE,
                Items = items
            }, result => {
                if (result != null && !result.IsCanceled)
                {
                    result.SelectedItem.ItemCommand.Execute(null);
                }
            });
        }

        private void UploadImageToForms(string field, string org, string uqid, FileUploadedToForms file, int idx)
        {
            // The callback also runs without a choice if measuring the compression sizes fails, so
            // the upload still happens at the original quality.
            ShowCompressionDialog(file, async () => {
                file.Field = field;
                file.Org = org;
                file.Uqid = uqid;
                foreach (var fileToUpload in file.Files)
                {
                    // The counter is incremented before use, so ids start at 1. Repository uploads
                    // share the counter, and the id ties each file to its progress bar.
                    fileToUpload.FileId = (++_uploadFileId).ToString();
                    if (string.IsNullOrWhiteSpace(fileToUpload.ContentType))
                    {
                        fileToUpload.ContentType = "image/jpeg";
                    }
                    if (string.IsNullOrEmpty(fileToUpload.FileName))
                    {
                        var extension = Obnevio.Mobile.Core.Util.MimeTypeUtil.GetExtension(fileToUpload.ContentType);
                        // For example content type image/png with 638000000000000000 ticks gives
                        // "CameraFile_638000000000000000.png", using the extension MimeTypeUtil
                        // maps.
                        fileToUpload.FileName = $"CameraFile_{DateTime.Now.Ticks}.{extension}";
                    }
                }
                await UploadFileToFormsAync(file, idx);
            });
        }

        private void UploadFromCamera(string field, string org, string uqid, int idx)
        {
            // The hook is set through the type name, so it is shared: the most recent camera or
            // photos call decides which field receives the next picked file.
            NewDocumentViewModelRequest.StartUploadingFileToFormsAction = file =>
            {
                UploadImageToForms(field, org, uqid, file, idx: idx);
            };
            // Navigation to the camera happens only inside the permission callback.
            EnsureCameraPermission(() => {
                this.NavigatePublic<CameraViewModel, NewDocumentViewModelRequest>(new NewDocumentViewModelRequest { IsFromForms = true }, null);
            });
        }

        private void UploadFromPhotos(string field, string org, string uqid, int idx)
        {
            NewDocumentViewModelRequest.StartUploadingFileToFormsAction = file =>
            {
                UploadImageToForms(field, org, uqid, file, idx);
            };
            this.NavigatePublic<AlbumListViewModel, NewDocumentViewModelRequest>(new NewDocumentViewModelRequest { IsFromForms = true }, null);
        }

        private void UploadFromRepository(string field, string org, string uqid, int idx)
        {
            var folderPicker = new FolderPickerDialogViewModel
            {
                Action = FolderPickerAction.PickDoc,
                OKEnabled = false
            };

		    // Picking starts at the repository root. The cached listing gets the root as its
		    // parent if it has none, and its first page is downloaded if it is not initialized
		    // yet.
		    var listingID = FolderListing.GetListingID(Mvx.IoCProvider.Resolve<IContextManager>().RootEntry.Entity.EntryID);

            var folderListing = Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<FolderListing>(
                    listingID, false, true, null, SortType.Name_Asc_Repo);

            if (folderListing.ParentEntry == null)
			{
                folderListing.ParentEntry = Mvx.IoCProvider.Resolve<IContextManager>().RootEntry;
			}

            if (!folderListing.Initialized)
            {
                folderListing.DownloadPage(0);
            }

            folderPicker.Init(new EntryListingViewModelParameter
            {
                ListingID = listingID,
                ShowDocument = true,
                ShowFolder = true
            });
		    DialogViewPresenter.ShowDialog<FolderPickerDialogResult>(folderPicker, result => {
		        if (!result.IsCanceled)
		        {
		            // Only a document chosen without cancelling moves on to the format menu.
		            UploadFromRepository(result.Document, field, org, uqid, idx);
		        }
		    });
        }

        private void UploadFromRepository(Entry document, string field, string org, string uqid, int idx)
        {
            // Entry info is refreshed first, because the offered formats depend on the image,
            // text, edoc and extension flags.
            var dialogToken = ShowProgressDialog("");
            document.RefreshEntryInfo(() =>
            {
                CloseDialog(dialogToken);

                var items = new List<MenuListPickerDialogItem>();

                if (document.Entity.HasImage)
                {

                    items.Add(new MenuListPickerDialogItem
                    {
                        ItemText = Strings.UI_ATTACH_IMAGE,
                        ItemCommand = new MvxCommand(() => UploadFromRepositoryImage(document, field, org, uqid, idx))
                    });
                }

                if (document.Entity.HasText)
                {
                    items.Add(new MenuListPickerDialogItem
                    {
                        ItemText = Strings.UI_ATTACH_TEXT,
                        ItemCommand = new MvxCommand(() => UploadFromRepositoryText(document, field, org, uqid, idx))
                    });
                }

                // An electronic document is offered also when only an extension is known.
                if (document.Entity.HasEdoc || !string.IsNullOrWhiteSpace(document.Entity.Extension))
                {
                    items.Add(new MenuListPickerDialogItem
                    {
                        ItemText = Strings.UI_ATTACH_EDOC,
                        ItemCommand = new MvxCommand(() => UploadFromRepositoryEdoc(document, field, org, uqid, idx))
                    });

                }

                // With no usable format nothing is shown; the progress dialog has already closed.
                if (items.Count == 0)
                {
                    return;
                }

                var dialogViewPresenter = Mvx.IoCProvider.Resolve<IDialogViewPresenter>();

                dialogViewPresenter.ShowDialog<ListPickerDialogResult<MenuListPickerDialogItem>>(new MenuListPickerDialogViewModel
                {
                    Title = ContextMenuTitle,
                    Items = items,
                    CancelText = CancelText
                }, result =>
                {
                    if (result != null && !result.IsCanceled)
                    {
                        result.SelectedItem.ItemCommand.Execute(null);
                    }
                });
            });
        }

        private void UploadFromRepositoryImage(Entry document, string field, string org, string uqid, int idx)
        {
            // Asks for a TIFF print of the entry. CustomAction receives the resulting mime type,
            // URL and file name and uploads them as one file whose ContentPath is that URL.
            var printOp = Operation.PrintOperation.PrintDocument(document.Entity.EntryID, true, true, (int)Operation.PrintType.TIFF, true);
            printOp.CustomAction = async (mimeType, extension, url, filename) =>
            {
                var file = new FileUploadedToForms
                {
                    Field = field,
                    Org = org,
                    Uqid = uqid,
                    Files = new List<FileInfo>
                    {
                        new FileInfo
                        {
                            FileId = (++_uploadFileId).ToString(),
                            FileName = filename,
                            ContentType = mimeType,
                            ContentPath = url,
                        }
                    }
                };

                await UploadFileToFormsAync(file, idx);
            };
        }

        private void UploadFromRepositoryText(Entry document, string field, string org, string uqid, int idx)
        {
            // The same as the image path, but asks for a text print of the entry.
            var printOp = Operation.PrintOperation.PrintDocument(document.Entity.EntryID, true, true, (int)Operation.PrintType.Text, true);
            printOp.CustomAction = async (mimeType, extension, url, filename) =>
            {
                var file = new FileUploadedToForms
                {
                    Field = field,
                    Org = org,
                    Uqid = uqid,
                    Files = new List<FileInfo>
                    {
                        new FileInfo
                        {
                            FileId = (++_uploadFileId).ToString(),
                            FileName = filename,
                            ContentType = mimeType,
                            ContentPath = url,
                        }
                    }
                };

                await UploadFileToFormsAync(file, idx);
            };
        }
    }
}
