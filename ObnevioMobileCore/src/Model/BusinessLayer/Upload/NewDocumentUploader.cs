/*
 * Creates a new document on the server from a NewDocument, by one of two paths chosen by HasEdoc.
 * For an electronic file, an import context is opened first, and its token is shared by the
 * attach, document-properties, edoc-properties and save calls. Those calls finish in separate
 * callbacks, and CheckToSaveEdoc saves only once three flags show that every earlier step is done.
 * Without an electronic file, a single create-document call is made, and its reply leads to
 * success, a name or volume error, or a retry that skips the image-processing check. On success
 * both paths update metadata; if that fails, the new entry is unlocked, deleted and the uploader
 * reset, and callers learn each outcome through the events and dialogs.
 */
using System;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Entry.Delete;
using Obnevio.Mobile.Core.Network.Upload;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Newtonsoft.Json;
using MvvmCross;
using MvvmCross.Plugin.File;
using System.Text;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Metadata;
using Obnevio.Mobile.Core.Network;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Upload
{
    /// <summary>
    /// Callers are expected to await InitUploaderAsync before Save, so that the edoc path has an
    /// import context token to work with.
    /// </summary>
    public class NewDocumentUploader : IDisposable,INewDocumentUploader
    {
        public NewDocumentUploader(NewDocument newDocument)
        {
            NewDocument = newDocument;
        }

        #region Public properties & methods

        public NewDocument NewDocument { get; }

        /// <summary>
        /// Resolved from the MvvmCross container on every access rather than stored.
        /// </summary>
        protected IDialogViewPresenter DialogViewPresenter => Mvx.IoCProvider.Resolve<IDialogViewPresenter>();

        /// <summary>
        /// Retry to save when upload failed.
        /// </summary>
        public virtual async void Retry()
        {
            Reset();
            // A new import context is needed before the edoc steps can run again.
            if (NewDocument.HasEdoc)
            {
                await InitEdocUploaderAsync();
            }
            // Save runs only after the awaited context call has finished; if that call failed, the
            // token stays null and each edoc step returns without sending anything.
            Save();
        }

        /// <summary>
        /// Reset the current uploading status.
        /// </summary>
        public virtual void Reset()
        {
            // Every flag that CheckToSaveEdoc waits on goes back to false. The null token makes
            // UploadEdoc, SetDocumentProperties, SetEdocProperties, CheckToSaveEdoc and
            // DisposeEdocUploader return early until InitEdocUploaderAsync stores a new one. No
            // call is made here to destroy the old context on the server.
            NewDocument.DocumentId = 0;
            MetaDataUpdated = false;
            _edocUploaded = false;
            _documentPropertiesSet = false;
            _edocPropertiesSet = false;
            _importContextToken = null;
        }

        /// <summary>
        /// Initalize NewDocumentUploader to save the current NewDocument.
        /// </summary>
        public virtual async Task InitUploaderAsync()
        {
            // The import context is awaited first, so a caller awaiting this method has a token in
            // place before Save whenever the context call succeeded.
            if (NewDocument.HasEdoc)
            {
                await InitEdocUploaderAsync();
            }

            // Runs for both kinds of document; it is empty here and only matters in overrides.
            InitImageUploader();
        }

        /// <summary>
        /// Save new document.
        /// </summary>
        public virtual void Save()
        {
            // The same HasEdoc test in Dispose picks the cleanup, so Save and Dispose run the
            // matching paths only while HasEdoc stays the same.
            if (NewDocument.HasEdoc)
            {
                BeginSaveEdoc();
            }
            else
            {
                SaveImages();
            }
        }

        /// <summary>
        /// Dispose NewDocumentUploader
        /// </summary>
        public virtual void Dispose()
        {
            if (NewDocument.HasEdoc)
            {
                DisposeEdocUploader();
            }
            else
            {
                DisposeImagesUploader();
            }
        }

        public virtual void Cancel()
        {
        }

        /// <summary>
        /// Raised right after DocumentCreationError when the server reports a volume failure or
        /// returns volume information instead of a created document.
        /// </summary>
        public event EventHandler VolumeError;

        protected virtual void OnVolumeError()
        {
            VolumeError?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Carries the name the server suggests in place of the one that already exists.
        /// </summary>
        public event EventHandler<NameErrorEventArgs> ExistNameError;

        protected virtual void OnNameError(string name, bool isUnderVersionControl)
        {
            ExistNameError?.Invoke(this, new NameErrorEventArgs() { SuggestedName = name, IsUnderVersionControl = isUnderVersionControl });
        }

        /// <summary>
        /// Raised only after the metadata save has succeeded, or was skipped because nothing
        /// changed.
        /// </summary>
        public event EventHandler DocumentCreationSucceed;

        protected virtual void OnDocumentCreationSucceed()
        {
            DocumentCreationSucceed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// On the metadata failure path this is raised last, after the unlock, the delete request
        /// and the reset, and only when the error is not null.
        /// </summary>
        public event EventHandler<Error> UpdateMetadataFailed;

        protected virtual void OnUpdateMetadataFailed(Error error)
        {
            UpdateMetadataFailed?.Invoke(this, error);
        }

        #endregion

        #region Update metadata

        /// <summary>
        /// Set to true when metadata was saved or nothing needed saving; Reset clears it.
        /// </summary>
        protected bool MetaDataUpdated { get; set; }

        /// <summary>
        /// Either completes at once or hands both callbacks to the metadata save, so succeedAction
        /// runs only after a successful save and failAction carries the caller's cleanup.
        /// </summary>
        protected void UploadMetadata(Action succeedAction, Action<Error> failAction)
        {
            // Because && binds tighter than ||, the save is skipped when Metadata is null, or when
            // the fields are neither changed nor switching template.
            if (NewDocument.Metadata == null ||
                !NewDocument.Metadata.Changed && !NewDocument.Metadata.Fields.IsChangingTemplate)
            {
                MetaDataUpdated = true;
                succeedAction?.Invoke();
                return;
            }

            // For an electronic file, the file name, extension and modification time are put into
            // the additional tokens, so fields built from them resolve on the server.
            if (NewDocument.HasEdoc)
            {
                NewDocument.Metadata.Fields.AdditionalTokens[FieldTokenType.FileName.GetToken()] = NewDocument.Edoc.Filename;
                NewDocument.Metadata.Fields.AdditionalTokens[FieldTokenType.FileExtension.GetToken()] = NewDocument.Edoc.Extension;
                if (NewDocument.Edoc.LastModified != null)
                {
                    // Json.NET writes the time as an ISO 8601 JSON string literal, including its
                    // double quotes; Trim removes those quotes and leaves the bare text.
                    NewDocument.Metadata.Fields.AdditionalTokens[FieldTokenType.FileModified.GetToken()] =
                        JsonConvert.SerializeObject(
                            NewDocument.Edoc.LastModified.Value,
                            new JsonSerializerSettings { DateFormatHandling = DateFormatHandling.IsoDateFormat })
                            .Trim('\"');
                }
            }

            NewDocument.Metadata.SaveEntryMetadataAsync(() =>
            {
                MetaDataUpdated = true;
                succeedAction?.Invoke();
            }, failAction, true);
        }
        #endregion

        #region Save edoc information

        /// <summary>
        /// When true, BeginSaveEdoc keeps a finished or in-flight upload instead of sending the
        /// file again. UploadEdoc sets it to true after each send, so a changed file is uploaded
        /// again only after the flag is set back to false.
        /// </summary>
        public bool EdocUnchanged { get; set; }

        /// <summary>
        /// While true, the next successful import context copies the server's generate-images and
        /// generate-texts defaults into NewDocument. It then turns false, so contexts opened later,
        /// for example on Retry, keep the current choices.
        /// </summary>
        public bool ShouldSetDefaultEdocOptions { get; set; } = true;

        /// <summary>
        /// Raised when the save fails with one of the messages that IsPdfPasswordFailure accepts,
        /// so the caller can ask for a password and save again.
        /// </summary>
        public event EventHandler<PdfPasswordErrorEventArgs> PdfPasswordError;

        protected virtual void OnPdfPasswordError(string message)
        {
            PdfPasswordError?.Invoke(this, new PdfPasswordErrorEventArgs(message));
        }

        public event EventHandler DocumentCreationError;

        protected virtual void OnDocumentCreationError()
        {
            DocumentCreationError?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// These three flags are the gate for CheckToSaveEdoc. Each is set by its own web-service
        /// callback, and the callbacks may arrive in any order.
        /// </summary>
        private bool _edocUploaded;
        private bool _documentPropertiesSet;
        private bool _edocPropertiesSet;
        /// <summary>
        /// Token of the server import context; while it is null, every edoc step returns early.
        /// </summary>
        private string _importContextToken;
        /// <summary>
        /// Holds the attach call that is in flight. It is non-null from the send in UploadEdoc
        /// until its response arrives, the local file read fails, or BeginSaveEdoc cancels it.
        /// </summary>
        private AttachElectronicFileWS _attachEdocWs;

        protected virtual async Task InitEdocUploaderAsync()
        {
            // A document without an electronic file keeps its token and flags unchanged.
            if (NewDocument.Edoc == null)
            {
                // no edoc need to initialize.
                return;
            }
            _edocUploaded = false;
            var wsObj = new CreateImportContextWS { ShouldShowAlert = true };
            var res = await wsObj.SendAsync();
            // A false result from SendAsync is treated as success here.
            var normalResult = !res;
            if (normalResult)
            {
                _importContextToken = wsObj.ResponseData.Token;
                if (ShouldSetDefaultEdocOptions)
                {
                    // The ShouldIgnore flags keep the current GenerateImages or GenerateTexts
                    // value instead of the server default.
                    if (!NewDocument.ShouldIgnoreGenerateImages)
                    {
                        NewDocument.GenerateImages = wsObj.ResponseData.GenerateImages;
                    }

                    if (!NewDocument.ShouldIgnoreGenerateTexts)
                    {
                        NewDocument.GenerateTexts = wsObj.ResponseData.GenerateTexts;
                    }
                    ShouldSetDefaultEdocOptions = false;
                }

            }
            else
            {
                // On failure the token keeps its previous value, which is null after Reset.
                // DocumentCreationError is raised only when the user closes the dialog.
                DialogViewPresenter.ShowDialog<MessageDialogResult>(new MessageDialogViewModel
                {
                    Message = wsObj.Error.Message,
                    Title = Strings.UI_ERROR,
                    ShowCancel = false,
                }, ignore => OnDocumentCreationError());
            }
        }

        protected virtual void BeginSaveEdoc()
        {
            if (NewDocument.Edoc == null)
            {
                return;
            }

            // Not uploaded and nothing in flight: upload. Uploaded or in flight with EdocUnchanged
            // true: keep that upload. With EdocUnchanged false: cancel any in-flight attach and
            // upload again.
            if ((_edocUploaded) || (_attachEdocWs != null))
            {
                if (!EdocUnchanged)
                {
                    if (_attachEdocWs != null)
                    {
                        _attachEdocWs.Cancel();
                        _attachEdocWs = null;
                    }

                    _edocUploaded = false;
                    UploadEdoc();
                }
            }
            else
            {
                UploadEdoc();
            }

            // The property flags are cleared on every save, even when the file is reused, so the
            // save waits for new property calls carrying the current name, folder, volume and
            // options.
            _documentPropertiesSet = false;
            _edocPropertiesSet = false;
            // The properties request goes out right after the upload starts, so the two run at the
            // same time and either may finish first.
            SetDocumentProperties();
        }

        private void UploadEdoc()
        {
            // Without a token, or with neither inline content nor a local path, nothing is sent
            // and _edocUploaded stays false, so CheckToSaveEdoc never passes its gate.
            if (string.IsNullOrWhiteSpace(_importContextToken) ||
                (string.IsNullOrWhiteSpace(NewDocument.Edoc.LocalLocation) &&
                string.IsNullOrWhiteSpace(NewDocument.Edoc.UploadContent)))
            {
                return;
            }

            var fileStore = Mvx.IoCProvider.Resolve<IMvxFileStore>();

            _attachEdocWs = new AttachElectronicFileWS {
                ContentType = NewDocument.Edoc.MimeType,
                RequestData = new AttachElectronicFileRequest
                {
                    Token = _importContextToken,
                    Extension = NewDocument.Edoc.Extension
                },
                ShouldShowAlert = true
            };

            // Inline UploadContent wins over LocalLocation when both are set, and it is sent as
            // UTF-8 bytes.
            if (!string.IsNullOrWhiteSpace(NewDocument.Edoc.UploadContent))
            {
                _attachEdocWs.RequestBody = Encoding.UTF8.GetBytes(NewDocument.Edoc.UploadContent);
            }
            else
            {
                // The file is copied into the request stream when the call writes its body, not
                // here.
                _attachEdocWs.StreamHandler = (outputStream) =>
                {
                    // When TryReadBinaryFile returns false, the attach is cancelled and an error
                    // dialog is shown. DocumentCreationError is raised when that dialog closes.
                    if (!fileStore.TryReadBinaryFile(NewDocument.Edoc.LocalLocation,
                        fileStream =>
                        {
                            fileStream.CopyTo(outputStream);
                            return true;
                        }))
                    {
                        _attachEdocWs.Cancel();
                        _attachEdocWs = null;
                        DialogViewPresenter.ShowDialog<MessageDialogResult>(new MessageDialogViewModel
                        {
                            Title = Strings.UI_ERROR,
                            Message = Strings.MSG_EDOC_READ_LOCAL_ERROR,
                            ShowCancel = false,
                        }, ignore => OnDocumentCreationError());
                    }
                };
            }

            _attachEdocWs.AddResponseCallback(wsResult =>
            {
                // Cleared before either branch, so a later BeginSaveEdoc no longer sees an upload
                // in flight.
                _attachEdocWs = null;

                if (!wsResult.HasError)
                {
                    _edocUploaded = true;
                    // The upload may be the last of the three steps to finish, so the gate is
                    // checked again here.
                    CheckToSaveEdoc();
                }
                else
                {
                    DialogViewPresenter.ShowDialog<MessageDialogResult>(new MessageDialogViewModel
                    {
                        Title = Strings.UI_ERROR,
                        Message = wsResult.Error.Message,
                        ShowCancel = false,
                    }, ignore => OnDocumentCreationError());
                }
            });


            _attachEdocWs.Send();

            // Set when the request is sent, not when it succeeds. After a failed upload,
            // _edocUploaded is false and _attachEdocWs is null, so the next BeginSaveEdoc still
            // uploads again.
            EdocUnchanged = true;
        }

        /// <summary>
        /// Sends the name, parent folder, volume value and new-version choice for the import
        /// context, then moves on to the edoc properties.
        /// </summary>
        private void SetDocumentProperties()
        {
            if (string.IsNullOrWhiteSpace(_importContextToken))
            {
                return;
            }

            var wsObj = new SetDocumentPropertiesWS
            {
                RequestData = new SetDocumentPropertiesRequest
                {
                    token = _importContextToken,
                    props = new SetDocumentPropertiesRequest.Props
                    {
                        Name = NewDocument.DocumentName,
                        ParentId = NewDocument.LocationFolder.Entity.EntryID,
                        Volume = NewDocument.Volume.Value,
                        NewVersion = NewDocument.SaveAsNewVersion
                    }
                }
            };

            wsObj.AddResponseCallback(wsResult =>
            {
                if (!wsResult.HasError)
                {
                    _documentPropertiesSet = true;
                    // Without the image and text generation feature, no edoc-properties request is
                    // sent; its flag is marked done so the gate can still open.
                    if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonHasImageTextGenerationFeature)
                    {
                        SetEdocProperties();
                    }
                    else
                    {
                        _edocPropertiesSet = true;
                        CheckToSaveEdoc();
                    }
                }
                else
                {
                    OnDocumentCreationError();
                }
            });

            wsObj.Send();
        }

        private void SetEdocProperties()
        {
            if (string.IsNullOrWhiteSpace(_importContextToken))
            {
                return;
            }

            var wsObj = new SetEdocPropertiesWS
            {
                RequestData = new SetEdocPropertiesRequest
                {
                    token = _importContextToken,
                    props = new SetEdocPropertiesRequest.Props
                    {
                        GenerateImages = NewDocument.GenerateImages && !NewDocument.ShouldIgnoreGenerateImages,
                        GenerateTexts = NewDocument.GenerateTexts && !NewDocument.ShouldIgnoreGenerateTexts,
                        PdfPassword = NewDocument.Edoc.PdfPassword
                    }
                }
            };

            wsObj.AddResponseCallback(wsResult =>
            {
                if (!wsResult.HasError)
                {
                    _edocPropertiesSet = true;
                    CheckToSaveEdoc();
                }
                else
                {
                    OnDocumentCreationError();
                }
            });
            wsObj.Send();
        }

        /// <summary>
        /// Compares exactly and case-sensitively against three server messages, so for example
        /// "invalid password" returns false.
        /// </summary>
        protected bool IsPdfPasswordFailure(string message)
        {
            return string.Equals(message, "Password needed") ||
                string.Equals(message, "Invalid password") ||
                string.Equals(message, "Bad user password");
        }

        private void CheckToSaveEdoc()
        {
            // Each step's callback calls this method, but only the call that finds all three flags
            // set goes on to save.
            if (!_edocUploaded || !_edocPropertiesSet || !_documentPropertiesSet)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(_importContextToken))
            {
                return;
            }

            var wsObj = new SaveDocumentWS
            {
                RequestData = new ImportContextRequest { token = _importContextToken }
            };

            wsObj.AddResponseCallback(wsSaveResult =>
            {
                if (!wsSaveResult.HasError)
                {
                    // A volume failure counts as a failed creation and is also reported as a
                    // volume error.
                    if (wsSaveResult.ResponseData.VolumeFailure)
                    {
                        OnDocumentCreationError();
                        OnVolumeError();
                    }
                    else if (wsSaveResult.ResponseData.DocumentId == 0 &&
                        NewDocument.DocumentName != wsSaveResult.ResponseData.DocumentName)
                    {
                        OnDocumentCreationError();
                        OnNameError(wsSaveResult.ResponseData.DocumentName, wsSaveResult.ResponseData.IsUnderVersionControl);
                    }
                    else
                    {
                        // Assign document id at edocUploader here in case the user try to retry a document with already creatd DocumentId.
                        NewDocument.DocumentId = wsSaveResult.ResponseData.DocumentId;
                        // After creating files in uploading process.
                        // All listing need to be refreshed after creating a file in current server.
                        Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(
                            FolderListing.GetListingID(NewDocument.LocationFolder.Entity.EntryID), 
                            repoId: null);

                        // The failure callback takes the created document back out: it unlocks the
                        // entry, sends a delete request, destroys the context, clears the id,
                        // opens a new context and then raises UpdateMetadataFailed.
                        UploadMetadata(
                            new Action(OnDocumentCreationSucceed),
                            new Action<Error>(error =>
                            {
                                Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(NewDocument.DocumentId)
                                .OrininalUnLockEntry(
                                    new Action<bool> (
                                        async (ignoreBool) => {
                                            var wsObj1 = new DeleteMultiEntriesWS
                                            {
                                                RequestData = new DeleteMultiEntriesRequest
                                                {
                                                    entryIDs = new List<int> { NewDocument.DocumentId },
                                                    entryPages = new List<int>(),
                                                    isFolder = 3
                                                },
                                                ShouldShowAlert =  false
                                            };

                                            // The delete request is sent without alerts, and its
                                            // reply is not awaited.
                                            wsObj1.Send();
                                            // For an electronic file, Dispose destroys the current
                                            // import context and clears the token.
                                            Dispose();

                                            NewDocument.DocumentId = 0;

                                            // A new context is opened so that a later Save can run
                                            // the edoc steps again.
                                            await InitEdocUploaderAsync();

                                            if (error != null)
                                            {
                                                OnUpdateMetadataFailed(error);
                                            }
                                        }));
                            }));                        
                    }
                }
                else
                {
                    // DocumentCreationError is raised for every save error; a password failure
                    // also turns off the alert flag and raises PdfPasswordError.
                    OnDocumentCreationError();

                    if (IsPdfPasswordFailure(wsSaveResult.Error.Message))
                    {
                        wsSaveResult.ShouldShowAlert = false;
                        OnPdfPasswordError(wsSaveResult.Error.Message);
                    }
                }
            });


            wsObj.Send();
        }

        protected virtual void DisposeEdocUploader()
        {
            if (string.IsNullOrWhiteSpace(_importContextToken))
            {
                return;
            }

            var wsObj = new DestroyImportContextWS
            {
                RequestData = new ImportContextRequest { token = _importContextToken },
                ShouldShowAlert = false
            };

            wsObj.AddResponseCallback(wsResult =>
            {
                // Only when the destroy call succeeded and a document id is set is the cached
                // entry marked as unlocked.
                if (!wsResult.HasError && NewDocument.DocumentId > 0)
                {
                    // Update entry locked status.
                    Mvx.IoCProvider.Resolve<IEntryManager>().UpdateEntryUsingDictionary(new Dictionary<string, object>
                    {
                        { "ID", NewDocument.DocumentId },
                        { "IsLocked", false },
                    });
                }
            });
            wsObj.Send();

            // The token is cleared right after sending, without waiting for the callback.
            _importContextToken = null;
        }
        #endregion

        #region Save images
        /// <summary>
        /// Empty hooks here; only overrides give the image path its setup and cleanup.
        /// </summary>
        protected virtual void InitImageUploader() { }

        protected virtual void DisposeImagesUploader() { }

        protected virtual void SaveImages()
        {
            // The processing check is skipped only when auto-crop, colour conversion and text
            // generation are all None.
            if (NewDocument.Profile.AutoCrop == AutoCrop.None &&
                NewDocument.Profile.ColorConversion == ColorConversion.None &&
                NewDocument.Profile.GenerateText == GenerateText.None)
            {
                UploadSkipImageProcessingCheck(true);
            }
            else
            {
                UploadSkipImageProcessingCheck(false);
            }
        }

        /// <summary>
        /// Requests a new document in the chosen folder and volume. The reply branches are checked
        /// in order: name taken, no append, processing offline, created, volume error, and
        /// otherwise a retry with the check skipped.
        /// </summary>
        private void UploadSkipImageProcessingCheck(bool skipCheck)
        {
            var wsObj = new CreateNewDocumentWS
            {
                RequestData = new CreateNewDocumentRequest
                {
                    parentFolderID = NewDocument.LocationFolder.Entity.EntryID,
                    newDocName = NewDocument.DocumentName,
                    autoRename = false,
                    willAddPages = NewDocument.ImageCount > 0,
                    skipImageProcessingCheck = skipCheck,
                    volumeId = NewDocument.Volume.Key,
                    newVersion = NewDocument.SaveAsNewVersion,
                    lsort = (int)Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<FolderListing>(
                        FolderListing.GetListingID(NewDocument.LocationFolder.Entity.EntryID)).CurrentSortType - 22
                }
            };
            wsObj.AddResponseCallback(wsResult =>
            {
                if (!wsObj.HasError)
                {
                    var responseData = wsObj.ResponseData;
                    if (responseData.AlreadyExists)
                    {
                        OnDocumentCreationError();
                        OnNameError(responseData.AvailableName, responseData.IsUnderVersionControl);
                    }
                    else if (responseData.NoAppend)
                    {
                        OnDocumentCreationError();
                        Mvx.IoCProvider.Resolve<IErrorReporter>()
                            .ReportError(responseData.Message, null);
                    }
                    else if (!responseData.IsImageProcessingAvailable && !skipCheck &&
                        !Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsUsingLfdsAuthentication)
                    {
                        DialogViewPresenter
                        .ShowDialog<MessageDialogResult>(
                            new MessageDialogViewModel
                            {
                                Title = Strings.UI_WARNING,
                                Message = Strings.MSG_IMAGE_PROCESSING_OFFLINE,
                            },
                            result =>
                            {
                                // Accepting clears all three processing options, so the retry
                                // skips the check and the question is not asked again.
                                if (!result.IsCanceled)
                                {
                                    NewDocument.Profile.AutoCrop = AutoCrop.None;
                                    NewDocument.Profile.ColorConversion = ColorConversion.None;
                                    NewDocument.Profile.GenerateText = GenerateText.None;
                                    UploadSkipImageProcessingCheck(true);
                                }
                                else
                                {
                                    OnDocumentCreationError();
                                }
                            });
                    }
                    else if (responseData.DocumentCreated)
                    {
                        // Name, id and row number are taken from the server reply, because the
                        // server may return a name that differs from the one requested.
                        NewDocument.DocumentName = responseData.Name;
                        NewDocument.DocumentId = responseData.ID;
                        NewDocument.RowNumber = responseData.RowNum;
                        // GetEntry may return null here, and the refresh is then skipped.
                        Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(NewDocument.DocumentId)?.Refresh();
                        UploadMetadata(new Action(OnDocumentCreationSucceed),
                            new Action<Error>(error =>
                            {
                                // Unlike the edoc path, this failure callback also raises
                                // DocumentCreationError before the cleanup.
                                OnDocumentCreationError();
                                Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(NewDocument.DocumentId)
                                .OrininalUnLockEntry(
                                    new Action<bool> (
                                        async (ignoreBool) => {
                                            var wsObj1 = new DeleteMultiEntriesWS
                                            {
                                                RequestData = new DeleteMultiEntriesRequest
                                                {
                                                    entryIDs = new List<int> { NewDocument.DocumentId },
                                                    entryPages = new List<int>(),
                                                    isFolder = 3
                                                },
                                                ShouldShowAlert =  false
                                            };

                                            wsObj1.Send();
                                            Dispose();

                                            NewDocument.DocumentId = 0;

                                            // For a document without an electronic file, this
                                            // returns at once.
                                            await InitEdocUploaderAsync();

                                            if (error != null)
                                            {
                                                OnUpdateMetadataFailed(error);
                                            }
                                        }));
                            }));

                        // The toast is shown as soon as the metadata save starts, not when it
                        // finishes.
                        DialogViewPresenter.ShowToast(
                            string.Format(Strings.MSG_CREATING_DOCUMENT, NewDocument.DocumentName),
                            ToastType.Add);
                    }
                    else if (!string.IsNullOrWhiteSpace(responseData.Volumes))
                    {
                        OnDocumentCreationError();
                        OnVolumeError();
                    }
                    else
                    {
                        // Any other reply is retried with the check skipped.
                        UploadSkipImageProcessingCheck(true);
                    }
                }
                else
                {
                    OnDocumentCreationError();

                    // For an error message that contains 9053, the alert flag is cleared and the
                    // data-limit message is reported.
                    if (wsObj.Error.Message.Contains("9053"))
                    {
                        wsObj.ShouldShowAlert = false;
                        Mvx.IoCProvider.Resolve<IErrorReporter>()
                            .ReportError(Strings.MSG_DATA_LIMIT_REACHED, null);
                    }
                }
            });

            wsObj.Send();
        }

        #endregion

        /// <summary>
        /// Event data for ExistNameError, filled from the server's available or returned name.
        /// </summary>
        public class NameErrorEventArgs : EventArgs
        {
            public string SuggestedName { get; set; }

            public bool IsUnderVersionControl { get; set; }
        }

        public class PdfPasswordErrorEventArgs : EventArgs
        {
            public string Message { get; private set; }
            public bool IsPasswordNeededMessage { get; private set; }

            public PdfPasswordErrorEventArgs(string m)
            {
                Message = m;
                // True only for the exact text "Password needed"; the other two password messages
                // leave it false.
                IsPasswordNeededMessage = m == "Password needed";
            }
        }
    }
}
