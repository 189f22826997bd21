/*
 * Uploads a briefcase file held in Edoc to LocationFolder on the chosen Volume, by one of two
 * routes picked at runtime. The cloud route reads the file into memory and chains begin, get URL,
 * upload, end and RWS import requests, each sent from the previous callback. The other route sends
 * one import request and streams or attaches the content. Both routes store the server's import
 * token in _importContextToken, which Cancel, SetPropertiesAndSaveBriefCase and
 * OnBriefcaseImportError read, and register a finish callback with the task manager. That callback
 * answers later task status with an error dialog, a password dialog, a template property dialog or
 * a final refresh, and moves the shared request queue on through UrlViewModel.HandleNextRequest.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.TaskManager;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Setting;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.TaskProgress;
using Obnevio.Mobile.Core.Network.Edoc;
using Obnevio.Mobile.Core.Network.Upload;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Plugin.File;
using System;
using System.Text;
using Obnevio.Mobile.Core.Resources;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Upload
{
    /// <summary>
    /// Holds the state of one pending briefcase upload and calls OnRefreshed from UpdatableObject
    /// after each step that changes what the user sees.
    /// </summary>
    public class NewBriefCase : UpdatableObject, IDisposable
    {       
        /// <summary>
        /// Set to true only after an import request succeeded and its task was registered; nothing
        /// in this class sets it back to false.
        /// </summary>
        public bool EdocUploaded { get; set; }
        /// <summary>
        /// The volume for the upload.
        /// </summary>
        public KeyValuePair<int, string> Volume { get; set; }
        /// <summary>
        /// If the mobile upload is an edoc.
        /// </summary>
        public bool HasEdoc { get; set; } 
        /// <summary>
        /// The folder to upload the document in.
        /// </summary>
        public Entry LocationFolder
        {
            get { return _locationFolder; }
            // Picks Volume in priority order: the user's default volume, else the folder's own
            // volume, and if user settings lack that volume, the settings' VolumeID, then the only
            // volume if exactly one exists, else an empty pair. Example: DefaultVolumeID -1 and
            // folder volume 3 that settings lack, VolumeID 5 that settings have, gives Volume (5,
            // name of 5).
            set
            {
                // Stored before the volume lookup because the next steps read the folder back
                // through this property; when DefaultVolumeID is -1 the value must be non-null,
                // since its Entity is read.
                _locationFolder = value;
                int volId = Mvx.IoCProvider.Resolve<IUserSettingsManager>().DefaultVolumeID;
                if (volId == -1)
                {
                    volId = this.LocationFolder.Entity.VolumeID;
                }
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasVolume(volId))
                {
                    Volume = new KeyValuePair<int, string>(volId, Mvx.IoCProvider.Resolve<IUserSettingsManager>().GetVolumeName(volId));
                }
                else
                {
                    volId = Mvx.IoCProvider.Resolve<IUserSettingsManager>().VolumeID;
                    if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasVolume(volId))
                    {
                        Volume = new KeyValuePair<int, string>(volId, Mvx.IoCProvider.Resolve<IUserSettingsManager>().GetVolumeName(volId));
                    }
                    else if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().VolumeCount == 1)
                    {
                        Volume = Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstVolume;
                    }
                    else
                    {
                        // The empty pair has Key 0 and a null name; the cloud route sends
                        // Volume.Key as the import volumeId.
                        Volume = default(KeyValuePair<int, string>);
                    }
                }
            }
        }
        /// <summary>
        /// The name of the upload.
        /// </summary>
        public string DocumentName { get; set; }
        /// <summary>
        /// The edoc that is being uploaded.
        /// </summary>
        public Edoc Edoc { get; set; }
        
        /// <summary>
        /// Null until an import response arrives; Cancel() and OnBriefcaseImportError then act on
        /// this token, and SetPropertiesAndSaveBriefCase returns early while it is blank.
        /// </summary>
        private string _importContextToken = null;
        /// <summary>
        /// Run once after a successful import and then cleared, so a later import does not repeat
        /// it.
        /// </summary>
        private Action _edocUploadedAction = null;
        /// <summary>
        /// Sent as the cloud upload's file name, used in error titles and handed to PrepareTask
        /// with the import token; it must be set before an upload starts.
        /// </summary>
        public string filename = "";
        private Entry _locationFolder;

        /// <summary>
        /// Resolved from the IoC container on each access rather than cached.
        /// </summary>
        public IDialogViewPresenter DialogViewPresenter
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IDialogViewPresenter>();
            }
        }

        /// <summary>
        /// Deletes the cached local copy of the edoc, only when an Edoc exists and its
        /// LocalLocation is not blank.
        /// </summary>
        public void Dispose()
        {
            if (Edoc != null && !string.IsNullOrWhiteSpace(Edoc.LocalLocation))
            {
                Mvx.IoCProvider.Resolve<IFileCacheManager>().RemoveFileAtLocation(Edoc.LocalLocation, true);
            }
        }

        public NewBriefCase() : base() { }

        public NewBriefCase(int folderId, string name, bool isOfflineFile = false) : this()
        {
            // Resolves the folder first, so Volume is chosen before the name is applied.
            UpdateLocationAndSuggestedName(folderId, name);
        }

        /// <summary>
        /// Set the location folder and the suggested document name.
        /// </summary>
        /// <param name="folderId">The location folder id.</param>
        /// <param name="name">The suggested document name.</param>
        public void UpdateLocationAndSuggestedName(int folderId, string name)
        {
            // Assigning through the property runs the setter, so Volume is chosen again each time
            // the folder changes.
            LocationFolder = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(folderId, null);            

            // A name already set is kept; only a blank name is replaced, and a null suggestion
            // becomes an empty string.
            if (string.IsNullOrWhiteSpace(DocumentName))
            {
                DocumentName = name ?? string.Empty;
            }
        }

        /// <summary>
        /// Clears the task manager's prepare count and ends the task for the stored token; before
        /// any import response the token is null and nothing happens.
        /// </summary>
        protected virtual void OnBriefcaseImportError()
        {
            if (_importContextToken != null)
            {
                Mvx.IoCProvider.Resolve<ITaskManager>().RemovePrepareNum(_importContextToken);
                Mvx.IoCProvider.Resolve<ITaskManager>().EndTask(_importContextToken);
            }
        }

        /// <summary>
        /// Cancel the current briefcase upload.
        /// </summary>
        public void Cancel()
        {
            // The settings decide which cancel endpoint is used; both use the stored token.
            if (Mvx.IoCProvider.Resolve<IRwsManager>().ShouldUseRWS(RwsManager.WebServices.CancelTask))
            {
                CallRwsCancelTaskWS(_importContextToken);
            }
            else
            {
                CallCancelTaskWS(_importContextToken);
            }
            // Bookkeeping is removed right after the request is sent, without waiting for the
            // reply; a failed reply later runs OnBriefcaseImportError, which removes the same
            // token again.
            Mvx.IoCProvider.Resolve<ITaskManager>().RemovePrepareNum(_importContextToken);
            Mvx.IoCProvider.Resolve<ITaskManager>().EndTask(_importContextToken);
        }

        /// <summary>
        /// Cancel the briefcase upload of the given task.
        /// </summary>
        public void Cancel(string token)
        {
            // Same as Cancel(), but for a token taken from a task callback, so it works for tasks
            // other than the one stored in _importContextToken.
            if (Mvx.IoCProvider.Resolve<IRwsManager>().ShouldUseRWS(RwsManager.WebServices.CancelTask))
            {
                CallRwsCancelTaskWS(token);
            }
            else
            {
                CallCancelTaskWS(token);
            }
            Mvx.IoCProvider.Resolve<ITaskManager>().RemovePrepareNum(token);
            Mvx.IoCProvider.Resolve<ITaskManager>().EndTask(token);
        }

        /// <summary>
        /// Call the RWS CancelTask web service.
        /// </summary>
        /// <param name="token">The token of the ongoing task.</param>
        public void CallRwsCancelTaskWS(string token)
        {
            CancelTaskRWS cancelTaskRWS = new CancelTaskRWS()
            {
                RequestData = new CancelRequest()
                {
                    token = token
                }
            };
            // On success the view refreshes; on failure OnBriefcaseImportError runs on the stored
            // field token, not on the token passed in.
            cancelTaskRWS.AddResponseCallback((wsResult) =>
            {
                if (!wsResult.HasError)
                {
                    OnRefreshed();
                }
                else
                {
                    OnBriefcaseImportError();
                }
            });
            cancelTaskRWS.Send();
        }

        /// <summary>
        /// Call the CancelTask web service.
        /// </summary>
        /// <param name="token">The token of the ongoing task.</param>
        public void CallCancelTaskWS(string token)
        {
            CancelTaskWS cancelTaskWS = new CancelTaskWS()
            {
                RequestData = new ImportContextRequest()
                {
                    token = token
                }
            };
            // Same handling as the RWS cancel, with the request wrapped in ImportContextRequest.
            cancelTaskWS.AddResponseCallback((wsResult) =>
            {
                if (!wsResult.HasError)
                {
                    OnRefreshed();
                }
                else
                {
                    OnBriefcaseImportError();
                }
            });
            cancelTaskWS.Send();
        }

        /// <summary>
        /// The whole file is read into memory first because its length goes into the begin request
        /// and the same bytes are later sent as the upload body.
        /// </summary>
        public void UploadRwsBriefCase(BriefCaseResult setup, Action extraFinishAction = null)
        {
            IMvxFileStore _fileStore = Mvx.IoCProvider.Resolve<IMvxFileStore>();
            byte[] content = null;
            // A failed read shows an error and moves the request queue on.
            if (!_fileStore.TryReadBinaryFile(Edoc.LocalLocation, out content))
            {
                // The chain stops here, before any request is sent.
                ShowCloudUploadError(Strings.MSG_EDOC_READ_LOCAL_ERROR);
                return;
            }

            BeginCloudUploadWS beginCloudUploadWS = new BeginCloudUploadWS();
            // lastModifiedTime is the current UTC time in milliseconds counted from DateTime's
            // year-one start, since Ticks are 100 ns units and TicksPerMillisecond is 10,000.
            beginCloudUploadWS.RequestData = new BeginCloudUploadItems()
            {
                filename = this.filename,
                mimeType = "",
                lastModifiedTime = DateTime.Now.ToUniversalTime().Ticks / TimeSpan.TicksPerMillisecond,
                fileSize = content.Length
            };

            beginCloudUploadWS.AddResponseCallback((res) =>
            {
                // Each step of the cloud route sends the next request only from inside the
                // previous callback. The order is begin, get URL, upload, end, import. A failed
                // step shows an error, moves the request queue on and stops the chain.
                if (res.HasError)
                {
                    ShowCloudUploadError("Error uploading " + this.filename);
                    return;
                }
                // The fileToken and uploadId from this step are reused by the URL, end and import
                // requests.
                MultipartUploadInfo uploadIdPackage = res.ResponseData;

                // Now we have the id, call GetUploadURL WS to get the upload URLs
                // Currently we are uploading single-part uploads where part number is always 1
                GetCloudUploadUrlWS getCloudUploadUrlWS = new GetCloudUploadUrlWS()
                {
                    RequestData = new GetCloudUploadUrlItems()
                    {
                        fileToken = uploadIdPackage.fileToken,
                        partNumber = 1,
                        uploadId = uploadIdPackage.uploadId
                    }
                };

                getCloudUploadUrlWS.AddResponseCallback((urlRes) =>
                {
                    if (urlRes.HasError)
                    {
                        ShowCloudUploadError("Error uploading " + this.filename);
                        return;
                    }
                    // The URL reply configures the upload request, and the bytes read at the start
                    // are its body.
                    UploadFileWS uploadFileWS = new UploadFileWS(urlRes.ResponseData)
                    {
                        RequestBody = content
                    };
                    uploadFileWS.AddResponseCallback(((uploadRes) =>
                    {
                        if (uploadRes.HasError)
                        {
                            ShowCloudUploadError("Error uploading " + this.filename);
                            return;
                        }
                        // Now we have the eTag, call EndCloudUpload to set permissions and inform the Cloud that the data is all uploaded
                        string eTag = uploadRes.ResponseData;
                        // Drops everything up to and including the first backslash. Example:
                        // "Repo\Folder\Sub" becomes "Folder\Sub"; with no backslash IndexOf
                        // returns -1, the start index is 0 and the whole path is kept.
                        string path = LocationFolder.FullPath.Substring(LocationFolder.FullPath.IndexOf('\\') + 1);

                        // One ETag is sent because the upload was sent as the single part 1.
                        EndCloudUploadWS endCloudUploadWS = new EndCloudUploadWS()
                        {
                            RequestData = new EndCloudUploadItems()
                            {
                                fileToken = uploadIdPackage.fileToken,
                                uploadId = uploadIdPackage.uploadId,
                                partEtags = new string[] { eTag }
                            }
                        };

                        endCloudUploadWS.AddResponseCallback((endRes) =>
                        {
                            if (endRes.HasError)
                            {
                                ShowCloudUploadError("Error uploading " + this.filename);
                                return;
                            }
                            // autoRename is set, and the folder path and Volume.Key choose where
                            // the server places the import.
                            ImportRwsBriefcaseWS importRwsBriefcaseWS = new ImportRwsBriefcaseWS()
                            {
                                RequestData = new ImportBriefcaseItems()
                                {
                                    token = uploadIdPackage.fileToken,
                                    entryFolder = path,
                                    autoRename = true,
                                    volumeId = Volume.Key
                                }
                            };

                            importRwsBriefcaseWS.AddResponseCallback((importRes) =>
                            {
                                // Both success and error replies go to OnRwsBriefcaseImported,
                                // which decides what follows.
                                OnRwsBriefcaseImported(importRes, extraFinishAction);
                            });
                            importRwsBriefcaseWS.Send();
                        });
                        endCloudUploadWS.Send();
                    }));
                    uploadFileWS.Send();
                });
                getCloudUploadUrlWS.Send();
            });
            beginCloudUploadWS.Send();
        }

        /// <summary>
        /// Shows a non-blocking error dialog whose callback clears the current task, then moves the
        /// request queue on at once without waiting for that callback.
        /// </summary>
        private void ShowCloudUploadError(string message)
        {
            DialogViewPresenter.ShowDialog(new MessageDialogViewModel() { Title = Strings.UI_ERROR, Message = message, ShowCancel = false },
                (ignore) =>
                {
                    OnBriefcaseImportError();
                }
            );
            UrlViewModel.HandleNextRequest();
        }

        private void OnRwsBriefcaseImported(IWebService<string> wsResult, Action extraFinishAction)
        {
            // The completion check is built and sent before the error check, so it goes out on
            // both outcomes, with the reply's data as the import token and a callback that does
            // nothing.
            CheckCompletionStatusWS checkCompletionStatusWS = new CheckCompletionStatusWS()
            {
                RequestData = new CheckCompletionStatusItems()
                {
                    importToken = wsResult.ResponseData
                }
            };
            checkCompletionStatusWS.AddResponseCallback((progress) => { });
            checkCompletionStatusWS.Send();

            if (!wsResult.HasError)
            {
                // The token is stored before the finish callback is built, so a Cancel() from the
                // dialogs below targets this import.
                _importContextToken = wsResult.ResponseData;

                // The task manager calls this with status updates for the token; any exception in
                // it is swallowed, so a bad ExtraInfo or a missing map entry ends that update
                // silently.
                Func<AsyncOpStatusForClient, Task> finishAction = async (task) =>
                {
                    try
                    {
                        CreateBriefCaseStatus responsedata = JsonConvert.DeserializeObject<CreateBriefCaseStatus>(task.ExtraInfo);
                        // On this route the parent folder for the listing refresh comes from
                        // LocationFolder, not from the server's reply.
                        var parentid = LocationFolder.Entity.EntryID;

                        // The checks run in priority order: task error first, then password, then
                        // template properties, then plain completion. A callback with progress
                        // below 100 and neither an error nor a request does nothing.
                        if (task.Error != null)
                        {
                            // The dialog title looks up the file name by task token in the task
                            // manager's token_filename_map.
                            await DialogViewPresenter.ShowDialogAsync(new MessageDialogViewModel() { Title = "Error uploading " + Mvx.IoCProvider.Resolve<ITaskManager>().token_filename_map[task.Token], Message = task.Error, ShowOK = true, ShowCancel = false });

                            if (task.CancelTaskCommand != null)
                                task.CancelTaskCommand.Execute(null);

                            // After the error dialog closes, the task is cancelled if it offers a
                            // command, the folder listing is refreshed and the queue moves on.
                            OnRefreshed();
                            Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(FolderListing.GetListingID(parentid), null);
                            UrlViewModel.HandleNextRequest();
                            return;
                        }

                        if (responsedata.RequirePassword)
                        {
                            // The volume name comes from this object's Volume, while the merge
                            // setting comes from the server's reply.
                            await AskforPasswordDiaglogAsync(new BriefCaseResult()
                            {
                                ParentFolderID = parentid,
                                Volume = Volume.Value,
                                MergeFolder = responsedata.Mergeconfliction
                            }, responsedata.PasswordFailure, Mvx.IoCProvider.Resolve<ITaskManager>().token_filename_map[task.Token], task.Token);
                        }
                        else if (responsedata.Metadata != null && responsedata.Metadata.BriefcaseInfo != null && responsedata.Metadata.BriefcaseInfo.Length > 0)
                        {
                            await PopupTemplateSelectionDialogAsync(responsedata, Mvx.IoCProvider.Resolve<ITaskManager>().token_filename_map[task.Token], task.Token);
                        }
                        else if (task.Progress == 100)
                        {
                            UrlViewModel.HandleNextRequest();
                            OnRefreshed();
                            Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(FolderListing.GetListingID(parentid), null);
                        }
                    }
                    catch
                    {
                    }
                };

                // The status entry is keyed by the import token and labelled "Import Briefcase".
                MobileEndStatus endStatus = new MobileEndStatus()
                {
                    Token = _importContextToken,
                    OperationType = "Import Briefcase"
                };
                // Adding the status and preparing the task happen under the task manager's status
                // lock, so code holding the same lock sees both or neither.
                lock (Mvx.IoCProvider.Resolve<ITaskManager>().GetStatusLock())
                {
                    Mvx.IoCProvider.Resolve<ITaskManager>().AddStatus(_importContextToken, endStatus);
                    Mvx.IoCProvider.Resolve<ITaskManager>().PrepareTask(_importContextToken, finishAction, this.filename);
                }

                EdocUploaded = true;

                OnRefreshed();
                // The caller's action runs before the stored one-shot action, and only on success.
                if (extraFinishAction != null)
                {
                    extraFinishAction.Invoke();
                }
                if (_edocUploadedAction != null)
                {
                    _edocUploadedAction.Invoke();
                    _edocUploadedAction = null;
                }
            }
            else
            {
                // On import failure the same error dialog and queue step are used as for the
                // earlier cloud steps.
                ShowCloudUploadError("Error uploading " + this.filename);
            }
        }

        public void UploadBriefCase(BriefCaseResult setup, Action extraFinishAction = null)
        {
            // The settings pick the cloud route or the single-request route; only one runs.
            if (Mvx.IoCProvider.Resolve<IRwsManager>().ShouldUseRwsUpload)
            {
                UploadRwsBriefCase(setup, extraFinishAction);
                return;
            }

            UploadLfmsBriefCase(setup, extraFinishAction);
        }

        /// <summary>
        /// Body source in priority order: on iOS a local file path, else a non-blank UploadContent
        /// encoded as UTF-8, else the local file streamed while the request is written.
        /// </summary>
        public void UploadLfmsBriefCase(BriefCaseResult setup, Action extraFinishAction = null)
        {
            var NewBriefCaseFileStore = Mvx.IoCProvider.Resolve<IMvxFileStore>();
            // The content type is the MIME type looked up for the "lfb" extension.
            ImportBriefCaseWS ibWS = new ImportBriefCaseWS()
            {
                ContentType = MimeTypeUtil.GetMimeType("lfb"),
                ShouldShowAlert = true
            };

            if (BaseApp.Platform == PlatformType.iOS && !string.IsNullOrEmpty(Edoc.LocalLocation))
            {
                ibWS.UploadFilePath = Edoc.LocalLocation;
            }
            else if (!string.IsNullOrWhiteSpace(Edoc.UploadContent))
            {
                ibWS.RequestBody = Encoding.UTF8.GetBytes(Edoc.UploadContent);
            }
            else
            {
                // Runs when the request body is written; if the local file cannot be read the
                // request is cancelled, an error dialog clears the task on its callback, and the
                // queue moves on.
                ibWS.StreamHandler = (outputStream) =>
                {
                    if (!NewBriefCaseFileStore.TryReadBinaryFile(Edoc.LocalLocation, (fileStream) =>
                        {
                            fileStream.CopyTo(outputStream);
                            return true;
                        }))
                    {
                        ibWS.Cancel();
                        DialogViewPresenter.ShowDialog(new MessageDialogViewModel() { Title = Strings.UI_ERROR, Message = Strings.MSG_EDOC_READ_LOCAL_ERROR, ShowCancel = false },
                            (ignore) =>
                            {
                                OnBriefcaseImportError();
                            }
                        );
                        UrlViewModel.HandleNextRequest();
                    }
                };
            }

            ibWS.AddResponseCallback((wsResult) =>
            {
                if (!wsResult.HasError)
                {
                    _importContextToken = wsResult.ResponseData;

                    Func<AsyncOpStatusForClient, Task> finishAction = async (task) =>
                    {
                        try
                        {
                            // Only status updates of type "Import" are handled; any other type is
                            // ignored.
                            if (task.OperationType == "Import")
                            {
                                CreateBriefCaseStatus responsedata = JsonConvert.DeserializeObject<CreateBriefCaseStatus>(task.ExtraInfo);

                                if (task.Error != null)
                                {
                                    await DialogViewPresenter.ShowDialogAsync(new MessageDialogViewModel() { Title = "Error uploading " + Mvx.IoCProvider.Resolve<ITaskManager>().token_filename_map[task.Token], Message = task.Error, ShowOK = true, ShowCancel = false });

                                    if (task.CancelTaskCommand != null)
                                        task.CancelTaskCommand.Execute(null);

                                    OnRefreshed();
                                    // Here the parent folder comes from the server's
                                    // ParentFolderId, resolved through the entry manager before
                                    // the listing refresh.
                                    Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(FolderListing.GetListingID(Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(responsedata.ParentFolderId, null).Entity.EntryID), null);
                                    UrlViewModel.HandleNextRequest();
                                    return;
                                }

                                if (responsedata.RequirePassword)
                                {
                                    await AskforPasswordDiaglogAsync(new BriefCaseResult()
                                    {
                                        ParentFolderID = responsedata.ParentFolderId,
                                        Volume = responsedata.Volume,
                                        MergeFolder = responsedata.Mergeconfliction
                                    }, responsedata.PasswordFailure, Mvx.IoCProvider.Resolve<ITaskManager>().token_filename_map[task.Token], task.Token);
                                }
                                else if (responsedata.Metadata != null && responsedata.Metadata.BriefcaseInfo != null && responsedata.Metadata.BriefcaseInfo.Length > 0)
                                {
                                    await PopupTemplateSelectionDialogAsync(responsedata, Mvx.IoCProvider.Resolve<ITaskManager>().token_filename_map[task.Token], task.Token);
                                }
                                else if (task.Progress == 100)
                                {
                                    UrlViewModel.HandleNextRequest();
                                    OnRefreshed();
                                    Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(FolderListing.GetListingID(Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(responsedata.ParentFolderId, null).Entity.EntryID), null);
                                }
                            }
                        }
                        catch
                        {
                            ;
                        }
                        return;
                    };

                    // Only PrepareTask is called here; the cloud route also adds a status entry
                    // under the status lock.
                    Mvx.IoCProvider.Resolve<ITaskManager>().PrepareTask(_importContextToken, finishAction, this.filename);

                    // This route sends the chosen folder, volume and merge setting right after the
                    // import starts; the cloud route sends them in ImportBriefcaseItems instead.
                    SetPropertiesAndSaveBriefCase(setup);
                    EdocUploaded = true;

                    OnRefreshed();
                    if (extraFinishAction != null)
                    {
                        extraFinishAction.Invoke();
                    }
                    if (_edocUploadedAction != null)
                    {
                        _edocUploadedAction.Invoke();
                        _edocUploadedAction = null;
                    }
                }
            });
            ibWS.Send();
        }

        public void SetPropertiesAndSaveBriefCase(BriefCaseResult setup)
        {
            // Without an import token there is nothing to configure, so no request is sent.
            if (string.IsNullOrWhiteSpace(_importContextToken))
            {
                return;
            }
            SetBriefCasePropertyWS setBriefCasePropertyWS = new SetBriefCasePropertyWS()
            {
                RequestData = new SetBriefCaseRequest()
                {
                    token = _importContextToken,
                    props = new SetBriefCaseRequest.Props()
                    {
                        ParentId = setup.ParentFolderID,
                        Volume = setup.Volume,
                        Password = "",
                        Mergeconfliction = setup.MergeFolder
                    }
                }
            };

            setBriefCasePropertyWS.AddResponseCallback((wsResult) =>
            {
                // Only failure is handled, by clearing the current task; success needs no action
                // here.
                if (wsResult.HasError)
                {
                    OnBriefcaseImportError();
                }
            });
            setBriefCasePropertyWS.Send();
        }

        /// <summary>
        /// Shows the template property dialog for the server's metadata; on confirm the edited
        /// metadata is sent for the token, and on cancel the task is cancelled and the queue moves
        /// on.
        /// </summary>
        async Task PopupTemplateSelectionDialogAsync(CreateBriefCaseStatus wsResult, string filename = "", string token = "")
        {
            var BFVModel = new BriefCaseTemplatePropertyDialogViewModel(new MetaDataResult() { metadata = wsResult.Metadata }) { Title = filename };
            var result = await DialogViewPresenter.ShowDialogAsync(BFVModel);
            if (!result.IsCanceled)
            {
                var setMetadatapropertyWS = new SetMetadataPropertyWS()
                {
                    RequestData = new BriefcaseTemplateConfigureInfoListRequest()
                    {
                        token = token,
                        props = BFVModel.Property.metadata
                    }
                };

                setMetadatapropertyWS.AddResponseCallback((_Result) =>
                {
                    // On failure the queue moves on and the task's bookkeeping is cleared; on
                    // success nothing happens in this method.
                    if (_Result.HasError)
                    {
                        UrlViewModel.HandleNextRequest();
                        Mvx.IoCProvider.Resolve<ITaskManager>().RemovePrepareNum(token);
                        Mvx.IoCProvider.Resolve<ITaskManager>().EndTask(token);
                    }
                });

                setMetadatapropertyWS.Send();

            }
            else      //cancel the briefcase file
            {
                Cancel(token);
                UrlViewModel.HandleNextRequest();
            }
        }

        /// <summary>
        /// Asks for the briefcase password; on confirm it is sent for the token, and on cancel the
        /// task is cancelled and the queue moves on.
        /// </summary>
        async Task AskforPasswordDiaglogAsync(BriefCaseResult setup, bool passworderror = false, string filename = "", string token = "")
        {
            var PASSViewModel = new PasswordSettingDialogViewModel();
            // The server's PasswordFailure flag is passed on so the dialog can mark a previous
            // attempt as wrong.
            PASSViewModel._passworderror = passworderror;
            PASSViewModel.Title = filename;
            var result = await DialogViewPresenter.ShowDialogAsync(PASSViewModel);

            if (!result.IsCanceled)
            {
                // On the cloud route only the token and password are sent; the other route sends
                // the folder, volume and merge setting from setup again along with the password.
                if (Mvx.IoCProvider.Resolve<IRwsManager>().ShouldUseRwsUpload)
                {
                    var rwsWebservice = new SetBriefcasePasswordAndResumeWS()
                    {
                        RequestData = new SetBriefcasePasswordAndResumeItems()
                        {
                            token = token,
                            password = PASSViewModel.Password
                        }
                    };

                    rwsWebservice.AddResponseCallback((re_wsResult) =>
                    {
                        if (re_wsResult.HasError)
                        {
                            // A failed password request ends the task and moves the queue on;
                            // success is left to later task status updates.
                            Mvx.IoCProvider.Resolve<ITaskManager>().RemovePrepareNum(token);
                            Mvx.IoCProvider.Resolve<ITaskManager>().EndTask(token);
                            UrlViewModel.HandleNextRequest();
                        }
                    });

                    rwsWebservice.Send();
                }
                else
                {
                    var setBriefCasePropertyWS = new SetBriefCasePropertyWS()
                    {
                        RequestData = new SetBriefCaseRequest()
                        {
                            token = token,
                            props = new SetBriefCaseRequest.Props()
                            {
                                ParentId = setup.ParentFolderID,
                                Volume = setup.Volume,
                                Password = PASSViewModel.Password,
                                Mergeconfliction = setup.MergeFolder
                            }
                        }
                    };

                    setBriefCasePropertyWS.AddResponseCallback((re_wsResult) =>
                    {
                        if (re_wsResult.HasError)
                        {
                            Mvx.IoCProvider.Resolve<ITaskManager>().RemovePrepareNum(token);
                            Mvx.IoCProvider.Resolve<ITaskManager>().EndTask(token);
                            UrlViewModel.HandleNextRequest();
                        }
                    });

                    setBriefCasePropertyWS.Send();
                }
            }
            else      // cancel the briefcase file
            {
                // Cancelling the dialog cancels the server task for this token, not the stored
                // one, then moves the queue on.
                Cancel(token);
                UrlViewModel.HandleNextRequest();
            }
        }
    }
}
