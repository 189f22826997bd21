/*
 * Uploads a new document's e-document content to cloud storage and then imports it into the target
 * folder through a chain of web-service calls. UploadRWS takes the bytes from the UploadContent
 * string or from the local file, then sends the begin-upload, upload-URL, file upload, end-upload
 * and start-import requests, each started from the previous request's response callback. The file
 * token and upload id returned by the first call are reused by the later steps. Once the import
 * starts, its token is registered with the task manager, whose status callback can show a toast
 * and refresh the folder listing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MvvmCross;
using MvvmCross.Plugin.File;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Edoc;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Upload;
using Newtonsoft.Json;
using TaskManager = Obnevio.Mobile.Core.Model.BusinessLayer.Managers.TaskManager;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Upload
{
    public class RwsUploader : NewDocumentUploader
    {
        /// <summary>
        /// Holds the import token from the latest AddToRwsTaskList call; it is the key used for the
        /// status entry and task registration.
        /// </summary>
        private string _statusToken;

        /// <summary>
        /// The flag is stored in ShouldSetDefaultEdocOptions and is true unless the caller passes
        /// false.
        /// </summary>
        public RwsUploader(NewDocument newDocument, bool defaultedocoptions = true) : base(newDocument)
        {
            ShouldSetDefaultEdocOptions = defaultedocoptions;
        }

        private void UploadEDoc()
        {
            
            if (string.IsNullOrWhiteSpace(NewDocument.Edoc.LocalLocation) && string.IsNullOrWhiteSpace(NewDocument.Edoc.UploadContent) && string.IsNullOrWhiteSpace(NewDocument.Edoc.FileToken))
            {
                OnDocumentCreationError();
                Mvx.IoCProvider.Resolve<ITaskManager>().RemovePrepareNum();
                return;
            }

        }

        /// <summary>
        /// The bool from UploadRWS is dropped here; a missing content source is reported through
        /// OnDocumentCreationError instead.
        /// </summary>
        protected override void BeginSaveEdoc()
        {            
            this.UploadRWS();
        }

        /// <summary>
        /// Success is reported at once because this uploader has no separate image upload step.
        /// </summary>
        protected override void SaveImages()
        {
            //do nothing, call OnDocumentCreationSucceed.
            this.OnDocumentCreationSucceed();
        }

        protected override async System.Threading.Tasks.Task InitEdocUploaderAsync()
        {
            
        }

        /// <summary>
        /// Returns true as soon as the first request is sent, not when the chain finishes; false
        /// only when no content could be obtained, after reporting the error and calling
        /// RemovePrepareNum.
        /// </summary>
        public bool UploadRWS()
        {
            // DocumentName wins over the e-document file name; the same value is later sent as the
            // import's DestName.
            string filename = NewDocument.DocumentName ?? NewDocument.Edoc.Filename;
            string mimeType = NewDocument.Edoc.MimeType;
            // UploadContent takes priority over LocalLocation when both are set; the string is
            // sent as its UTF-8 bytes.
            byte[] content = NewDocument.Edoc.UploadContent != null ?
                System.Text.Encoding.UTF8.GetBytes(NewDocument.Edoc.UploadContent):null;
            if(content ==null)
            {
                // Short-circuiting means the file store is read only when the path is not blank; a
                // failed read or a null result both end the upload.
                if (string.IsNullOrWhiteSpace(NewDocument.Edoc.LocalLocation)
                    || !Mvx.IoCProvider.Resolve<IMvxFileStore>().TryReadBinaryFile(NewDocument.Edoc.LocalLocation, out content)
                    || content == null)
                {
                    OnDocumentCreationError();
                    Mvx.IoCProvider.Resolve<ITaskManager>().RemovePrepareNum();
                    return false;
                }
            }

            // lastModifiedTime is DateTime ticks divided by TicksPerMillisecond, so it counts
            // milliseconds from DateTime's year-one origin, not from the Unix epoch. fileSize is
            // the byte count: "abc" gives 3, while a character that takes several UTF-8 bytes adds
            // more than one.
            var beginCloudUploadWS = new BeginCloudUploadWS()
            {
                RequestData = new BeginCloudUploadItems
                {
                    filename = filename,
                    mimeType = mimeType,
                    lastModifiedTime = DateTime.Now.ToUniversalTime().Ticks / TimeSpan.TicksPerMillisecond,
                    fileSize = content.Length
                }

            };
            beginCloudUploadWS.AddResponseCallback(res =>
            {
                // A failed step reports a creation error and stops the chain.
                if (res.HasError)
                {
                    OnDocumentCreationError();
                    return;
                }
                var uploadIdPackage = res.ResponseData;

                // The whole content goes up as a single part, so partNumber is always 1.
                var getCloudUploadUrlWS = new GetCloudUploadUrlWS()
                {
                    RequestData = new GetCloudUploadUrlItems()
                    {
                        fileToken = uploadIdPackage.fileToken,
                        partNumber = 1,
                        uploadId = uploadIdPackage.uploadId
                    }
                };

                getCloudUploadUrlWS.AddResponseCallback(urlRes =>
                {
                    if (urlRes.HasError)
                    {
                        OnDocumentCreationError();
                        return;
                    }
                    // The response of the URL request is passed straight to the upload request,
                    // and the upload response is used below as the part's eTag.
                    var uploadFileWS = new UploadFileWS (urlRes.ResponseData) {

                        RequestBody = content

                    }; uploadFileWS.AddResponseCallback(uploadRes =>
                    {
                        if (uploadRes.HasError)
                        {
                            OnDocumentCreationError();
                            return;
                        }
                        var eTag = uploadRes.ResponseData;

                        // The single eTag matches the single part requested above; the same
                        // fileToken and uploadId tie this call to the begin-upload step.
                        var endCloudUploadWS = new EndCloudUploadWS()
                        {
                            RequestData = new EndCloudUploadItems()
                            {
                                fileToken = uploadIdPackage.fileToken,
                                uploadId = uploadIdPackage.uploadId,
                                partEtags = new string[]{ eTag }
                            }
                        }; endCloudUploadWS.AddResponseCallback(endRes =>
                        {
                            if (endRes.HasError)
                            {
                                OnDocumentCreationError();
                                return;
                            }
                            // Success is reported before the import request is sent, so the import
                            // step does not report back through OnDocumentCreationError.
                            this.OnDocumentCreationSucceed();

                            Dictionary<string, object> options = new Dictionary<string, object>();
                            options.Add("genImages", NewDocument.GenerateImages);
                            options.Add("genImageType", 2);
                            options.Add("genText", NewDocument.GenerateTexts);
                            options.Add("password", NewDocument.Edoc.PdfPassword);


                            // The uploaded file is referenced through Handle set to the upload's
                            // fileToken, and it is imported under ParentId, the destination
                            // folder's entry id.
                            var startImportWS = new StartImportWS()
                            {
                                RequestData = new StartImportItems()
                                {
                                    ParentId = NewDocument.LocationFolder.Entity.EntryID,
                                    parameters = new ImportParameters()
                                    {
                                        DestName = filename,
                                        Handle = uploadIdPackage.fileToken,
                                        VolumeID = Mvx.IoCProvider.Resolve<IUserSettingsManager>().VolumeID,
                                        PdfOptions = options,
                                        OCRLanguage = "",
                                        NewVersion = NewDocument.SaveAsNewVersion,
                                        GeoLocationOptions = Mvx.IoCProvider.Resolve<IRwsManager>().GetRwsGeoLocation(NewDocument.Metadata),
                                        GeneratePages = NewDocument.GenerateImages,
                                        GenerateText = NewDocument.GenerateTexts,
                                    },
                                    mobileMetadata = Mvx.IoCProvider.Resolve<IRwsManager>().GetRwsMetaData(NewDocument.Metadata)
                                }
                            }; startImportWS.AddResponseCallback(importRes =>
                            {
                                // The import token from the response is recorded against the
                                // document id in the upload queue before the task is registered
                                // for status tracking.
                                Mvx.IoCProvider.Resolve<IUploadQueueManager>().UpdateUpload(NewDocument.DocumentId, importRes.ResponseData);

                                AddToRwsTaskList(importRes.ResponseData, "Import e-Document");

                                // The completion-status request is keyed by the same import token.
                                var checkCompleteWS = new CheckCompletionStatusWS()
                                {
                                    RequestData = new CheckCompletionStatusItems()
                                    {
                                        importToken = importRes.ResponseData
                                    }
                                };

                                checkCompleteWS.AddResponseCallback(statusRes =>
                                {});
                                checkCompleteWS.Send();
                            }); startImportWS.Send();
                        }); endCloudUploadWS.Send();

                    }); uploadFileWS.Send();
                });

                getCloudUploadUrlWS.Send();
            });
            // Sending the first request starts the chain; every later step runs only from inside a
            // response callback.
            beginCloudUploadWS.Send();
            return true;
        }
        /// <summary>
        /// When set, replaces the default status handler that AddToRwsTaskList would otherwise
        /// register.
        /// </summary>
        public Func<TaskManager.AsyncOpStatusForClient, System.Threading.Tasks.Task> StatusUpdateFunc { get; set; }

        /// <summary>
        /// Registers a status entry and a task for the given token, then attaches either
        /// StatusUpdateFunc or the default handler through a second PrepareTask call.
        /// </summary>
        private void AddToRwsTaskList(String token, String title)
        {
            _statusToken = token;
            var statusUpdate = new TaskManager.MobileEndStatus()
            {
                Token = _statusToken,
                OperationType = title
            };

            // The status entry and the first PrepareTask call are made while holding the task
            // manager's status lock, so other code that takes that lock sees both together.
            lock (Mvx.IoCProvider.Resolve<ITaskManager>().GetStatusLock())
            {
                Mvx.IoCProvider.Resolve<ITaskManager>().AddStatus(_statusToken, statusUpdate);
                Mvx.IoCProvider.Resolve<ITaskManager>().PrepareTask(_statusToken, null, NewDocument.DocumentName);
            }

            if (StatusUpdateFunc != null)
            {
                Mvx.IoCProvider.Resolve<ITaskManager>().PrepareTask(token, StatusUpdateFunc, NewDocument.DocumentName);
            }

            else
            {
                Mvx.IoCProvider.Resolve<ITaskManager>().PrepareTask(token, async (status) =>
                {
                    // The default handler acts only when ExtraInfo is present, and shows feedback
                    // only when there is no error and Progress is exactly 100.
                    if (!string.IsNullOrEmpty(status.ExtraInfo))
                    {
                        var extras = JsonConvert.DeserializeObject<ImportDocumentStatusExtraInfo>(status.ExtraInfo);
                        if (string.IsNullOrEmpty(status.Error) && status.Progress == 100)
                        {
                            // The message text depends on SaveAsNewVersion, and the document name
                            // is inserted into it.
                            var message = String.Format(NewDocument.SaveAsNewVersion ? Strings.MSG_CREATING_DOCUMENT_AS_NEW_VERSION : Strings.MSG_CREATING_DOCUMENT, NewDocument.DocumentName);
                            DialogViewPresenter.ShowToast(message, ToastType.Add, ToastDuration.Long);
                            // Refreshes the destination folder's listing, looked up by its listing
                            // id, if that listing exists.
                            Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(Model.BusinessLayer.Listing.Entry.FolderListing.GetListingID(NewDocument.LocationFolder.Entity.EntryID), null);
                        }
                    }
                    return;
                }, NewDocument.DocumentName);
            }

        }
    }
}
