/*
 * Tracks document uploads for the logged-in repository and user: an in-memory map of upload
 * records keyed by document id, saved through the upload and upload-page repositories, and a map
 * of UploadQueue objects for documents whose pages are still being sent. EnsureUploadsLoaded fills
 * the map lazily under a lock and rebuilds queues for unfinished uploads; on newer web service
 * versions it also starts or resumes the server import for uploads whose pages are all sent but
 * not yet fully processed. EnqueueNewDocumentAsync saves a new upload and its pages and creates
 * its queue; when a queue finishes it calls Complete, which starts or resumes the import or marks
 * the record done. Poll results come back through the two UpdateStatusesReturnNoFurtherUpdateAsync
 * overloads, which update counts, mark uploads complete, unlock entries and tell the poller
 * whether it can stop. DataSourceUpdated is raised after loads and changes, and a logout message
 * clears all state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Model.DataAccessLayer;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Upload;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.Network.Upload;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Newtonsoft.Json;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.TaskManager;
using Obnevio.Mobile.Core.Operation;
using System.Text;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Upload
{
    public class UploadQueueManager : Interfaces.IUploadQueueManager
    {
        /// <summary>
        /// Created when the type is first used, so the constructor's messenger subscription and
        /// initial load run at that moment; the IoC container must already resolve the messenger
        /// and IUserSettingsManager. The constructor is public, so further instances can be made,
        /// each with its own subscription and maps.
        /// </summary>
        private static readonly UploadQueueManager Manager = new UploadQueueManager();

        public static UploadQueueManager Instance
        {
            get { return Manager; }
        }

        /// <summary>
        /// Null means not loaded yet or cleared by logout; EnsureUploadsLoaded then rebuilds it.
        /// Holds one upload per document id.
        /// </summary>
        private Dictionary<Int32, Contracts.Upload> _uploads;
        /// <summary>
        /// Only documents that have pages to send get an entry, added by AddQueue; the key is the
        /// document id, as in _uploads.
        /// </summary>
        private readonly Dictionary<Int32, UploadQueue> _queues = new Dictionary<Int32, UploadQueue>();

        /// <summary>
        /// Triggers the lazy load first. When nothing is loaded (for example, no repository logged
        /// in), a new empty dictionary is returned each time, so anything added to it is not stored
        /// anywhere.
        /// </summary>
        public Dictionary<Int32, Contracts.Upload> Uploads
        {
            get
            {
                EnsureUploadsLoaded();

                return _uploads == null
                    ? new Dictionary<Int32, Contracts.Upload>()
                    : _uploads;
            }
        }

        public event EventHandler DataSourceUpdated;

        /// <summary>
        /// Raises DataSourceUpdated with empty args; with no subscribers nothing happens.
        /// </summary>
        public void OnUpdated()
        {
            if (DataSourceUpdated != null)
            {
                DataSourceUpdated(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A string literal is interned, so any other code locking on the same literal shares this
        /// lock with EnsureUploadsLoaded and CancelAllUploadingDocuments.
        /// </summary>
        private const String UploadLock = "uploads";
        private readonly UploadRepository _uploadRepo = new UploadRepository();
        /// <summary>
        /// Both keys are set during loading: the repository GUID if present, else its name, and the
        /// user SID if present, else the username. They filter stored uploads and are stamped on
        /// each new upload.
        /// </summary>
        private string _curRepoId;
        private string _curUserId;
        public UploadQueueManager()
        {
            // A strong reference keeps the handler registered for as long as the messenger lives,
            // so logout always reaches this instance.
            Mvx.IoCProvider.Resolve<MvvmCross.Plugin.Messenger.IMvxMessenger>().Subscribe<LogoutMessage>(HandleLogout, MvvmCross.Plugin.Messenger.MvxReference.Strong);
            EnsureUploadsLoaded();
        }

        /// <summary>
        /// Switching forms server keeps all data. Otherwise the IsPaused setter first pauses every
        /// existing queue, then both maps are dropped; setting IsPaused back to false then only
        /// resets the flag, because no queues remain. _uploads being null makes the next access
        /// reload for whoever logs in next.
        /// </summary>
        public void HandleLogout(LogoutMessage message)
        {
            if (message.IsSwitchingFormsServer)
            {
                //Don't need to wipe data
                return;
            }
            IsPaused = true;
            _uploads = null;
            _queues.Clear();
            IsPaused = false;

            PollTaskStatusOperation.StopPoll();
            PollImportStatusOperation.StopPoll();
        }

        private readonly UploadPageRepository _uploadPageRepo = new UploadPageRepository();

        /// <summary>
        /// Does nothing when already loaded or when no repository is logged in; the lock keeps two
        /// callers from loading at once.
        /// </summary>
        public void EnsureUploadsLoaded()
        {
            lock (UploadLock)
            {
                if (_uploads != null
                    || !Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn)
                {
                    return;
                }
                _curRepoId = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoGUID ?? Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName;
                _curUserId = Mvx.IoCProvider.Resolve<IUserSettingsManager>().UserSID ?? Mvx.IoCProvider.Resolve<IUserSettingsManager>().Username;
                _uploads = new Dictionary<Int32, Contracts.Upload>();
                // Only uploads stamped with the current repository and user keys are loaded; if
                // two records share a document id, the one read last replaces the other.
                foreach (var u in _uploadRepo.GetEntities().Where(u =>
                    u.RepositoryKey == _curRepoId
                    && u.UserKey == _curUserId))
                {
                    if (_uploads.ContainsKey(u.DocumentId))
                    {
                        _uploads[u.DocumentId] = u;
                    }
                    else
                    {
                        _uploads.Add(u.DocumentId, u);
                    }
                }
                // Newer servers: uploads with pages left get their queue back, and uploads whose
                // pages are all sent but whose server-side work is unfinished get their import
                // started or resumed here. Older servers only get their queues back.
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1030AndUp)
                {
                    // Picks uploads with pages still to send, e.g. TotalCount 5 and UploadedCount
                    // 3; each is rebuilt into a queue and attached to its entry.
                    foreach (var upload in _uploads.Values.Where(u => !(u.TotalCount == u.UploadedCount)))
                    {
                        var upPages = new Dictionary<Int32, Contracts.UploadPage>();
                        // Pages are read in page-number order and keyed by page number; a repeated
                        // page number keeps the last record read. AddQueue starts from the
                        // smallest key.
                        foreach (var p in _uploadPageRepo.GetEntities().Where(p => p.UploadID == upload.Id).OrderBy(p=>p.PageNum))
                        {
                            if (upPages.ContainsKey(p.PageNum))
                            {
                                upPages[p.PageNum] = p;
                            }
                            else
                            {
                                upPages.Add(p.PageNum, p);
                            }
                        }
                        AddQueue(upload, upPages);
                        Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(upload.DocumentId).UploadInfo = upload;
                    }
                    // Picks uploads with every page sent but not every page completed or
                    // processed, e.g. Total 4, Uploaded 4, Completed 2. A zero-page upload has all
                    // counts at 0 and is skipped.
                    foreach (var upload in _uploads.Values.Where(u => u.TotalCount == u.UploadedCount
                                                                      && (u.TotalCount != u.CompletedCount
                                                                          || u.TotalCount != u.ProcessedCount)))
                    {
                        Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(upload.DocumentId).UploadInfo = upload;
                        Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(upload.DocumentId).RefreshEntryInfo();
                        // With no token yet, or when RWS upload is in use, the import is sent
                        // anew; otherwise the server is asked to resume the job under the saved
                        // token.
                        if (upload.UploadToken == null || Mvx.IoCProvider.Resolve<IRwsManager>().ShouldUseRwsUpload)
                        {
                            StartUpload(upload);
                        }
                        else
                        {
                            ResumeUpload(upload);
                        }
                    }
                }
                else
                {
                    // Older servers: queues are rebuilt for uploads with pages left, and nothing
                    // is sent to the server for the rest.
                    foreach (var upload in _uploads.Values
                        .Where(u => !(u.TotalCount == u.UploadedCount)))
                    {
                        // Reconstruct uploadpages from DB
                        var upPages = new Dictionary<Int32, Contracts.UploadPage>();
                        foreach (var p in _uploadPageRepo.GetEntities().Where(p => p.UploadID == upload.Id).OrderBy(p => p.PageNum))
                        {
                            if (upPages.ContainsKey(p.PageNum))
                            {
                                upPages[p.PageNum] = p;
                            }
                            else
                            {
                                upPages.Add(p.PageNum, p);
                            }
                        }
                        AddQueue(upload, upPages);

                        Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(upload.DocumentId).UploadInfo = upload;
                    }
                }

                // Raised while UploadLock is still held, so handlers run inside the lock.
                OnUpdated();
            }
        }

        /// <summary>
        /// If the document already has a queue, that upload is cancelled and this method is called
        /// again from the unlock callback; the current call returns at once, so its task completes
        /// before the new upload exists. If there is only a stored record and no queue, the record
        /// is deleted first.
        /// </summary>
        public async Task EnqueueNewDocumentAsync(NewDocument newDocument)
        {
            if (_queues.ContainsKey(newDocument.DocumentId))
            {
                CancelDocumentUpload(newDocument.DocumentId, async ignore =>
                {
                    await EnqueueNewDocumentAsync(newDocument);
                });
                return;
            }
            else if (_uploads.ContainsKey(newDocument.DocumentId))
            {
                _uploadRepo.DeleteEntity(_uploads[newDocument.DocumentId].Id);
                _uploads.Remove(newDocument.DocumentId);
            }

            // Record and page creation, repository writes and queue creation run on the thread
            // pool; OnUpdated fires after that work finishes.
            await System.Threading.Tasks.Task.Run(() =>
            {
                #region Create Upload

                // Profile enums are stored as integers, and the RWS geo-location and metadata as
                // JSON strings; StartUpload deserializes those strings back when it builds the RWS
                // import request.
                var upload = new Contracts.Upload(_curRepoId, _curUserId, newDocument.DocumentId)
                    {
                        AutoCrop = (Int32)newDocument.Profile.AutoCrop,
                        ColorConversion = (Int32)newDocument.Profile.ColorConversion,
                        GenerateText = newDocument.Profile.GenerateText,
                        Compression = (Int32)newDocument.Profile.Compression,
                        BlurDetection = (Int32)newDocument.Profile.BlurDetection,
                        TotalCount = newDocument.ImageCount,
                        CreateTime = DateTime.UtcNow,
                        DocumentName = newDocument.DocumentName,
                        ParentId = newDocument.LocationFolder.Entity.EntryID,
                        RwsGeoLocationString = JsonConvert.SerializeObject(Mvx.IoCProvider.Resolve<IRwsManager>().GetRwsGeoLocation(newDocument.Metadata)),
                        RwsMetaDataChangesString = JsonConvert.SerializeObject(Mvx.IoCProvider.Resolve<IRwsManager>().GetRwsMetaData(newDocument.Metadata))
                    };


                // A document with no images is complete at once, with CompleteTime equal to
                // CreateTime; it gets no pages and no queue.
                if (newDocument.ImageCount == 0)
                {
                    upload.Completed = true;
                    upload.CompleteTime = upload.CreateTime;
                }
                // The record is saved before the pages, which are built with upload.Id.
                _uploadRepo.SaveEntity(upload);

                // The earlier branches remove any stored upload for this document id, so this Add
                // normally meets no existing key; Dictionary.Add throws if one is present.
                Uploads.Add(newDocument.DocumentId, upload);

                #endregion Create Upload

                #region Create UploadPage

                if (newDocument.ImageCount > 0)
                {
                    var uploadPages = new Dictionary<Int32, Contracts.UploadPage>();
                    // The index i is both the page number and the dictionary key, and Images is
                    // read from 0 to TotalCount - 1, so Images must hold at least ImageCount
                    // items.
                    for (var i = 0; i < upload.TotalCount; i++)
                    {
                        var im = newDocument.Images[i];
                        var uploadPage = new Contracts.UploadPage(upload.Id, i)
                            {
                                IsFromGallery = im.IsFromGallery,
                                GalleryPhotoId = im.GalleryPhotoId,
                                FileLocation = im.FileLocation,
                                BurnedSignatureFileLocation =im.BurnedSignatureFileLocation,
                                Orientation = im.Orientation,
                                Degrees = im.Degrees,
                                ProcessingOption = im.ProcessingOption,
                                CroppingPoints = im.CroppingPoints,
                                ContentType = im.ContentType
                            };
                        uploadPages.Add(i, uploadPage);
                    }

                    _uploadPageRepo.SaveAllEntities(uploadPages.Values.ToList(), true);

                    // The new queue starts at key 0, the first page.
                    AddQueue(upload, uploadPages);

                    Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(newDocument.DocumentId).UploadInfo = upload;
                }

                #endregion Create UploadPage
            });


            OnUpdated();
        }

        /// <summary>
        /// Null or empty page sets create no queue. The queue starts at the smallest page number
        /// present, takes the manager's current paused flag, and calls Complete when it finishes;
        /// _queues.Add throws if the document already has a queue.
        /// </summary>
        private void AddQueue(Contracts.Upload upload, Dictionary<Int32, Contracts.UploadPage> uploadPages)
        {
            if (uploadPages != null && uploadPages.Count > 0)
            {
                var queue = new UploadQueue(upload, uploadPages, _uploadRepo, _uploadPageRepo, uploadPages.Keys.Min(), IsPaused)
                    {
                        CompleteAction = Complete
                    };

                _queues.Add(upload.DocumentId, queue);
            }
        }

        /// <summary>
        /// Two request paths, chosen by whether RWS upload is in use. On the RWS path the first
        /// token is the handle and every token is parsed as a GUID, so an empty list or a non-GUID
        /// token throws; any exception thrown while building or sending the request ends in the
        /// empty catch below.
        /// </summary>
        private void StartUpload(Contracts.Upload upload)
        {
            if (Mvx.IoCProvider.Resolve<IRwsManager>().ShouldUseRwsUpload)
            {
                try
                {
                    var importItems = new Network.Edoc.StartImportItems()
                    {
                        ParentId = upload.ParentId,
                        parameters = new Network.Edoc.ImportParameters()
                        {

                            DestName = upload.DocumentName,
                            Handle = upload.TokenList[0],
                            VolumeID = Mvx.IoCProvider.Resolve<IUserSettingsManager>().VolumeID,
                            PdfOptions = new Dictionary<String, object>(),
                            OCRLanguage = "",
                            MobileHandles = upload.TokenList.Select(s => Guid.Parse(s)).ToArray(),
                            GeoLocationOptions = JsonConvert.DeserializeObject<Dictionary<string, object>>(upload.RwsGeoLocationString),
                            GenerateText = Convert.ToBoolean(upload.GenerateText)
                        },
                        mobileMetadata = JsonConvert.DeserializeObject<Network.Metadata.UpdateMetadataRequest.MetadataChanges>(upload.RwsMetaDataChangesString)
                    };

                    var importItemsWs = new Network.Edoc.StartImportWS { RequestData = importItems };
                    // The response carries the import token. It is used for a completion-status
                    // request whose reply is ignored, saved on the upload through UpdateUpload,
                    // handed to the poller, and registered with the task manager. Both
                    // task-manager calls run under its status lock so they take effect together.
                    importItemsWs.AddResponseCallback(response =>
                    {
                        var checkCompletionItems = new Network.Upload.CheckCompletionStatusWS()
                        {
                            RequestData = new Network.Upload.CheckCompletionStatusItems()
                            {
                                importToken = response.ResponseData
                            }
                        };
                        checkCompletionItems.AddResponseCallback(res => { });
                        checkCompletionItems.Send();

                        upload.UploadToken = response.ResponseData;
                        UpdateUpload(upload);
                        PollTaskStatusOperation.StartPoll(response.ResponseData);

                        var mobileEndStatus = new MobileEndStatus
                        {
                            Token = upload.UploadToken,
                            OperationType = "Import e-Document"
                        };
                        var taskManager = Mvx.IoCProvider.Resolve<ITaskManager>();
                        lock (taskManager.GetStatusLock())
                        {
                            taskManager.AddStatus(upload.UploadToken, mobileEndStatus);
                            taskManager.PrepareTask(upload.UploadToken, null, upload.DocumentName);
                        }
                    });
                    importItemsWs.Send();
                }
                catch (Exception)
                {
                }

            }
            else
            {
                // Non-RWS path: orientation values go only on Android and are null elsewhere. The
                // returned token is set on the in-memory upload, and polling starts on it.
                var importImageItems = new ImportImageWS()
                    {
                        RequestData = new ImportImageRequest()
                            {
                                args = new ImportImageRequest.ImportImageParameters()
                                    {
                                        DocumentId = upload.DocumentId,
                                        Orientation = BaseApp.Platform == PlatformType.Android ? upload.OrientationList.Select(x=>x.ToString()).ToList(): null,
                                        CropType = upload.AutoCrop,
                                        Color = upload.ColorConversion,
                                        Text = upload.GenerateText,
                                        TempFileTokens = upload.TokenList,
                                    },
                                repository = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName
                            }
                    };
                importImageItems.AddResponseCallback(response =>
                    {
                        upload.UploadToken = response.ResponseData;
                        PollTaskStatusOperation.StartPoll(response.ResponseData);
                    });
                importImageItems.Send();
            }
        }

        /// <summary>
        /// A null response means the server returned no job for the saved token: that token is
        /// cleared from the poller and the record is removed together with its queue. Otherwise
        /// polling starts on the token the server returns.
        /// </summary>
        private void ResumeUpload(Contracts.Upload upload)
        {
            #region Resume Batch Upload Service
            var resumeBatchUpload = new ResumeSaveImageAsyncWS()
                {
                    RequestData = new ResumeImageRequest()
                        {
                            token = upload.UploadToken,
                            repository = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName
                        }
                };
            resumeBatchUpload.AddResponseCallback(response =>
            {
                if (response.ResponseData == null)
                {
                    PollTaskStatusOperation.ClearToken(upload.UploadToken);
                    RemoveDocument(upload.DocumentId, true);
                    return;
                }

                PollTaskStatusOperation.StartPoll(response.ResponseData);
            });
            resumeBatchUpload.Send();
            #endregion Resume Batch Upload Service
        }

        /// <summary>
        /// CompleteAction of each queue, also called from MarkDocumentAsCompletedAsync. On newer
        /// servers it only starts or resumes the server import and leaves the queue and record in
        /// place. On older servers it removes the queue, then deletes the record when cancel is
        /// true. Otherwise, on version 1021 or later or for an empty document, it sets the counts
        /// to the total, marks the upload done and saves it. In the remaining case the record is
        /// left as it is.
        /// </summary>
        private void Complete(Contracts.Upload upload, bool cancel)
        {
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1030AndUp)
            {
                if (upload.UploadToken == null || Mvx.IoCProvider.Resolve<IRwsManager>().ShouldUseRwsUpload)
                {
                    StartUpload(upload);
                }
                else
                {
                    ResumeUpload(upload);
                }
            }
            else
            {
                _queues.Remove(upload.DocumentId);

                if (cancel)
                {
                    _uploadRepo.DeleteEntity(upload.Id);
                }
                else if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1021AndUp || upload.TotalCount == 0)
                {
                    upload.ProcessedCount = upload.TotalCount;
                    upload.CompletedCount = upload.TotalCount;
                    upload.Completed = true;
                    Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(upload.DocumentId);

                    upload.OnUpdated();
                    _uploadRepo.SaveEntity(upload);
                }

            }
        }

        /// <summary>
        /// The getter is true only when the manager flag is true and every queue reports paused;
        /// e.g. flag true with two queues, one running, gives false. With no queues it equals the
        /// flag. The setter sets the flag and pushes the value to every existing queue; later
        /// queues take the flag in AddQueue.
        /// </summary>
        public bool IsPaused
        {
            get
            {
                var res = true;
                 foreach (var q in _queues.Values)
                {
                    res = res && q.IsPaused;
                }
                 return _isPaused && res;
            }
            set
            {
                _isPaused = value;

                foreach (var q in _queues.Values)
                {
                    q.IsPaused = value;
                }
            }
        }

        private Boolean _isPaused;

        /// <summary>
        /// Pauses when no repository is logged in, or when the repository allows Wi-Fi-only uploads
        /// and Wi-Fi is not connected; otherwise resumes.
        /// </summary>
        public void DefaultUpdateIsPaused()
        {
            IsPaused = !Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn
                        || (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UploadUsingWifiOnly && !Mvx.IoCProvider.Resolve<IDeviceUtil>().IsWifiConnected);
        }

        /// <summary>
        /// With no queues, finishCallback runs at once. Otherwise each cancel gets a callback that
        /// counts down a shared total, and finishCallback runs when the last unlock reports back;
        /// e.g. 3 queues run it after the third callback. The keys are copied with ToList so the
        /// loop works on a snapshot.
        /// </summary>
        public void CancelAllUploadingDocuments(Action finishCallback)
        {
            lock (UploadLock)
            {
                var count = _queues.Count;
                if (count == 0 && finishCallback != null)
                {
                    finishCallback();
                }
                foreach (var id in _queues.Keys.ToList())
                {
                    CancelDocumentUpload(id, finishCallback == null ? (Action<bool>)null : ignore =>
                        {
                            count -= 1;
                            if (count == 0)
                            {
                                finishCallback();
                            }
                        });
                }
                OnUpdated();
            }
        }

        /// <summary>
        /// A document without a queue is skipped, and unlockCallback is then never called.
        /// Otherwise the queue is paused and its cached pages dropped, the upload record is deleted
        /// from the repository and from memory, and the entry is unlocked with the callback.
        /// </summary>
        public void CancelDocumentUpload(int id, Action<bool> unlockCallback)
        {
            //Most likely will not reach here, but cover the case that upload has finished
            if (!_queues.ContainsKey(id)) {
                return;
            }
            //temporarily pause queue 
            _queues[id].IsPaused = true;
            _queues[id].RemoveAllCachedPages();
            // Assumes a record exists whenever a queue does; the indexer throws
            // KeyNotFoundException otherwise.
            _uploadRepo.DeleteEntity(_uploads[id].Id);
            _uploads.Remove(id);

            Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(id).OrininalUnLockEntry(unlockCallback);
        }

        /// <summary>
        /// Without removeQueue it refuses, returning false, while the document still has a queue.
        /// Otherwise it deletes any record, cancels and drops the queue when removeQueue is set,
        /// and returns true even if nothing was found; OnUpdated fires only when a queue is
        /// removed.
        /// </summary>
        public Boolean RemoveDocument(Int32 id, Boolean removeQueue = false)
        {
            if (!removeQueue && _queues.ContainsKey(id))
            {
                return false;
            }
            if (_uploads.ContainsKey(id))
            {
                _uploadRepo.DeleteEntity(_uploads[id].Id);
                _uploads.Remove(id);
            }

            if (removeQueue && _queues.ContainsKey(id))
            {
                _queues[id].CancelUpload();
                _queues.Remove(id);
                OnUpdated();
            }

            return true;
        }

        /// <summary>
        /// Older status model keyed by document id. On the thread pool, each incomplete upload
        /// takes its counts from the matching status: processed counts Done and HasErrors pages,
        /// completed counts Failed and Done uploads. E.g. upload states [Done, Failed, Done] give
        /// CompletedCount 3 and ImportFailureCount 1.
        /// </summary>
        public async Task<bool> UpdateStatusesReturnNoFurtherUpdateAsync(Dictionary<Int32, ImportJobStatus> statuses)
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                foreach (var u in Uploads.Where(u => !u.Value.Completed))
                {
                    if (statuses.ContainsKey(u.Key))
                    {
                        //Processed = done + error
                        u.Value.ProcessedCount = statuses[u.Key].PageImageProcessingStatuses.Count(s =>
                                                                        s == ImageProcessingState.Done
                                                                        || s == ImageProcessingState.HasErrors);
                        //Processed Failures = error
                        u.Value.ProcessFailureCount = statuses[u.Key].PageImageProcessingStatuses.Count(s =>
                                                                        s == ImageProcessingState.HasErrors);
                        //Upload Failures = failed
                        u.Value.ImportFailureCount = statuses[u.Key].PageUploadToLFStatuses.Count(s => s == UploadState.Failed);
                        //Completed = success + error
                        u.Value.CompletedCount = statuses[u.Key].PageUploadToLFStatuses.Count(s =>
                                                                        s == UploadState.Failed
                                                                        || s == UploadState.Done);
                        if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                        {
                            Mvx.IoCProvider.Resolve<INLogUtil>().Trace(String.Format("[[UploadStatus]]   Doc {0}, uploaded {1} completed {2}", u.Value.DocumentId, u.Value.UploadedCount, u.Value.CompletedCount), "");
                        }
                    }
                    else
                    {
                        // Empty Documents do not report back in statuses SAE-6819
                        if (u.Value.UploadedCount == u.Value.TotalCount
                            && DateTime.UtcNow - u.Value.CreateTime > TimeSpan.FromMinutes(5))
                        {
                            // Reached only when every page is sent and more than five minutes have
                            // passed since creation; the counts are then forced to the total and a
                            // locked or checked-out entry is unlocked.
                            u.Value.ProcessedCount = u.Value.TotalCount;
                            u.Value.CompletedCount = u.Value.TotalCount;
                            var entryForEmpty = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(u.Key);
                            if (entryForEmpty.Entity.IsLocked
                                || entryForEmpty.Entity.IsCheckedOut)
                            {
                                entryForEmpty.OrininalUnLockEntry(null);
                            }
                        }
                    }
                    
                    // Completion needs both the completed and uploaded counts at or above the
                    // total; every incomplete upload is saved on each pass, finished or not.
                    if (u.Value.CompletedCount >= u.Value.TotalCount
                        && u.Value.UploadedCount >= u.Value.TotalCount)
                    {
                        u.Value.Completed = true;
                        u.Value.CompleteTime = DateTime.UtcNow;
                    }
                    u.Value.OnUpdated();
                    _uploadRepo.SaveEntity(u.Value);
                }
                // Documents whose server-side creation is not finished but that have no incomplete
                // local upload get their entries unlocked.
                foreach (var docId in statuses.Where(s => !s.Value.DocumentCreationComplete).Select(kvp => kvp.Key).Except(
                    _uploads.Where(u => !u.Value.Completed).Select(kvp=>kvp.Key)))
                {
                    Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(docId).OrininalUnLockEntry(null);
                }
            });

           // True when no upload is left incomplete, so the caller can stop polling.
           return Uploads.Count(v => !v.Value.Completed) == 0;
        }

        //NEW STATUS MODEL
        public async Task<bool> UpdateStatusesReturnNoFurtherUpdateAsync(List<AsyncOpStatusForClient> statuses)
        {
            //Poll thinks nothing was updated. 
            if (statuses == null || statuses.Count == 0)
            {
                // An empty poll result: each incomplete upload whose token the poller still holds
                // is marked completed; after clearing, the poller alone decides whether work
                // remains.
                foreach (var u in Uploads.Where(u => !u.Value.Completed))
                {
                    //Each document has a token. Active tokens indicate that things are still waiting
                    if (PollTaskStatusOperation.HasToken(u.Value.UploadToken))
                    {
                        await MarkDocumentAsCompletedAsync(u.Value.DocumentId);
                    }
                }
                PollTaskStatusOperation.ClearToken(null);
                return !PollTaskStatusOperation.TaskAvailable();
            }

            StringBuilder report = new StringBuilder();
            foreach (var stat in statuses)
            {
                // ExtraInfo carries the document id and per-page job states; it is parsed for each
                // status.
                var statusData = JsonConvert.DeserializeObject<ImportImageStatusExtraInfo>(stat.ExtraInfo);

                //Has an entry in the uploads dictionary
                if (Uploads.ContainsKey(statusData.Param.DocumentId))
                {
                    //No Error or cancel
                    if (String.IsNullOrEmpty(stat.Error) && stat.Progress == 100)
                    {
                        // Finished without error: all pages count as processed and completed.
                        Uploads[statusData.Param.DocumentId].ProcessedCount = Uploads[statusData.Param.DocumentId].TotalCount;
                        Uploads[statusData.Param.DocumentId].CompletedCount = Uploads[statusData.Param.DocumentId].TotalCount;
                    }
                    else if (String.IsNullOrEmpty(stat.Error))
                    {
                        Uploads[statusData.Param.DocumentId].Completed = false;
                        // Still running: counts come from the job states, e.g. 5 pages with 3
                        // processed Done and 2 uploaded Done give ProcessedCount 3 and
                        // CompletedCount 2; the record is saved.
                        Uploads[statusData.Param.DocumentId].ProcessedCount = statusData.Jobstatus.Count(x => x.imageprocessstate == ImageProcessingState.Done);
                        Uploads[statusData.Param.DocumentId].CompletedCount = statusData.Jobstatus.Count(x => x.uploadstate == UploadState.Done);

                        Uploads[statusData.Param.DocumentId].OnUpdated();
                        _uploadRepo.SaveEntity(Uploads[statusData.Param.DocumentId]);
                    }
                    else
                    {
                        // Failed: counts are forced to the total so the upload finishes below, and
                        // the error text is collected for one report.
                        Uploads[statusData.Param.DocumentId].ProcessedCount = Uploads[statusData.Param.DocumentId].TotalCount;
                        Uploads[statusData.Param.DocumentId].CompletedCount = Uploads[statusData.Param.DocumentId].TotalCount;
                        report.Append(stat.Error+"  ");
                    }

                    if (Uploads[statusData.Param.DocumentId].CompletedCount >= Uploads[statusData.Param.DocumentId].TotalCount
                        && Uploads[statusData.Param.DocumentId].UploadedCount >= Uploads[statusData.Param.DocumentId].TotalCount)
                    {
                        // Finished uploads unlock a locked or checked-out entry, are marked
                        // complete, drop their token from the poller and are saved.
                        var checkedOutEntry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(statusData.Param.DocumentId);
                        if (checkedOutEntry.Entity.IsLocked
                            || checkedOutEntry.Entity.IsCheckedOut)
                        {
                            checkedOutEntry.OrininalUnLockEntry(null);
                        }
                        Uploads[statusData.Param.DocumentId].Completed = true;
                        Uploads[statusData.Param.DocumentId].CompleteTime = DateTime.UtcNow;
                        PollTaskStatusOperation.ClearToken(stat.Token);
                        Uploads[statusData.Param.DocumentId].OnUpdated();
                        _uploadRepo.SaveEntity(Uploads[statusData.Param.DocumentId]);
                    }
                }
                //Rogue statuses
                else
                {
                    // A status for a document with no upload record only has its token cleared, so
                    // the poller stops tracking it.
                    PollTaskStatusOperation.ClearToken(stat.Token);
                }
            }

            if (!String.IsNullOrEmpty(report.ToString()))
            {
                // Errors from one poll are joined with two spaces and reported once.
                Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(report.ToString(), null);
            }
            return !PollTaskStatusOperation.TaskAvailable();
        }

        public async Task MarkDocumentAsCompletedAsync(Int32 documentId)
        {
            if (!Uploads.ContainsKey(documentId))
            {
                return;
            }
            // All counts are set to the total and the upload is marked done right away, before the
            // entry is unlocked on the thread pool.
            Uploads[documentId].UploadedCount = Uploads[documentId].TotalCount;
            Uploads[documentId].ProcessedCount = Uploads[documentId].TotalCount;
            Uploads[documentId].CompletedCount = Uploads[documentId].TotalCount;
            Uploads[documentId].Completed = true;
            Uploads[documentId].CompleteTime = DateTime.UtcNow;

           await System.Threading.Tasks.Task.Run(() =>
            {
                var entry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(documentId);
                if (entry.Entity.IsLocked || entry.Entity.IsCheckedOut)
                {
                    if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1030AndUp)
                    {
                        // On newer servers, a failed unlock hands the entry to the poller through
                        // AddUnlockId; older servers unlock without a callback.
                        entry.OrininalUnLockEntry(result =>
                        {
                            if (!result)
                            {
                                PollTaskStatusOperation.AddUnlockId(entry);
                            }
                        });
                    }
                    else
                    {
                        entry.OrininalUnLockEntry(null);
                    }
                }
                Uploads[documentId].OnUpdated();
                _uploadRepo.SaveEntity(Uploads[documentId]);
                // Saved and passed to Complete as finished, not cancelled.
                Complete(Uploads[documentId], false);
            });
        }

        /// <summary>
        /// True only while pages are still being sent, e.g. 2 of 5 uploaded; a zero-page or unknown
        /// document gives false.
        /// </summary>
        public Boolean IsDocumentUploading(Int32 documentId)
        {
            EnsureUploadsLoaded();
            if (_uploads == null)
            {
                return false;
            }

            if (!Uploads.ContainsKey(documentId))
            {
                return false;
            }

            return Uploads[documentId].UploadedCount < Uploads[documentId].TotalCount;
        }

        /// <summary>
        /// Stays true until Completed is set, which covers server processing after every page is
        /// sent.
        /// </summary>
        public Boolean IsDocumentInProgress(Int32 documentId)
        {
            EnsureUploadsLoaded();
            if (_uploads == null)
            {
                return false;
            }

            if (!Uploads.ContainsKey(documentId))
            {
                return false;
            }

            return !Uploads[documentId].Completed;
        }

        /// <summary>
        /// Also true when there are no uploads; a document whose pages are all sent but still
        /// processing counts as uploaded.
        /// </summary>
        public Boolean AreAllDocumentsUploaded
        {
            get
            {
                return Uploads.Values.All(v => v.UploadedCount == v.TotalCount);
            }
        }

        /// <summary>
        /// Adds or replaces the in-memory record and saves it; needs _uploads loaded, since it is
        /// used directly.
        /// </summary>
        public void UpdateUpload(Contracts.Upload upload)
        {
            _uploads[upload.DocumentId] = upload;
            _uploadRepo.SaveEntity(upload);
        }

        /// <summary>
        /// Finds the record by document id; with no match FirstOrDefault gives null and the next
        /// line throws.
        /// </summary>
        public void UpdateUpload(int pseudoDocId, string token)
        {
            var up = _uploads.Values.FirstOrDefault(u => u.DocumentId == pseudoDocId);
            up.UploadToken = token;
            _uploadRepo.SaveEntity(up);
        }

        /// <summary>
        /// Runs only for a finished status with ExtraInfo. The upload holding this status token is
        /// moved from its current document id to the id the server reports, in memory, in the
        /// repository and in the queue map; e.g. an upload under 7 with server id 42 ends up under
        /// 42. Any exception, such as no record with this token, ends in the empty catch.
        /// </summary>
        public void UpdateDocumentIdForRws(AsyncOpStatusForClient status)
        {
            if (status.Progress == 100 && !String.IsNullOrEmpty(status.ExtraInfo))
            {
                try
                {
                    var statusData = JsonConvert.DeserializeObject<ImportImageStatusExtraInfo>(status.ExtraInfo);
                    var docId = statusData.Param.DocumentId;
                    var uploadToken = status.Token;
                    //Update upload data in memory, db, then in upload queue
                    var matchingUp = _uploads.Values.FirstOrDefault(u => uploadToken.Equals(u.UploadToken));
                    int originalDocId = matchingUp.DocumentId;
                    _uploads.Remove(originalDocId);
                    // The stored record is deleted and then saved again after DocumentId changes.
                    _uploadRepo.DeleteEntity(matchingUp.Id);
                    matchingUp.DocumentId = docId;
                    if (_uploads.ContainsKey(docId))
                    {
                        _uploads[docId] = matchingUp;
                    }
                    else
                    {
                        _uploads.Add(docId, matchingUp);
                    }
                    _uploadRepo.SaveEntity(matchingUp);

                    // The queue must still be under the old id; otherwise the indexer throws and
                    // the catch ends the method with the record already moved.
                    var pseudoQueueManager = _queues[originalDocId];
                    pseudoQueueManager.updateUpload(matchingUp);
                    _queues.Remove(originalDocId);
                    _queues.Add(docId, pseudoQueueManager);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
