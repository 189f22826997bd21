/*
 * Uploads local offline copies of documents back to the server and runs a background sync on a
 * timer. OfflineUploadOperation handles its entries one after another: each entry whose local file
 * exists is uploaded, either by a chained multi-step cloud upload or by one file upload, and then
 * checked in. After that it refreshes entry info from the server and, per entry, either saves the
 * file's checksum or deletes the local copy and its cache. PollDocChangeOperation keeps one static
 * instance; its timer keeps calling the offline manager's sync until StopPolling disposes it.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Network.Entry.CICO;
using Obnevio.Mobile.Core.Network.Entry;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Network.Upload;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Network.Edoc;
using MvvmCross;
using MvvmCross.Plugin.File;

namespace Obnevio.Mobile.Core.Operation.OfflineOperation
{
    [BuildOwnQueue(1)]
    public class OfflineUploadOperation : ConcurrentOperation
    {
        /// <summary>
        /// List of entries to upload
        /// </summary>
        public List<OfflineEntry> Entries { get; set; }

        /// <summary>
        /// Chooses the branch in PreFinishAsync: true saves the checksum and entry info, false
        /// deletes the local file and its cached copy.
        /// </summary>
        public bool KeepOfflineEntryInfo { get; set; }

        /// <summary>
        /// Start the upload process.
        /// </summary>
        /// <param name="entry">Offline entry.</param>
        /// <param name="keepOfflineEntryInfo">If keepOfflineEntryInfo = true, the offline entry info is kept in the database; otherwise the local file and its cache are removed.</param>
        /// <returns>the upload operation.</returns>
        public static OfflineUploadOperation UploadFile(OfflineEntry entry, bool keepOfflineEntryInfo = true)
        {
            var operation = new OfflineUploadOperation()
            {
                Entries = new List<OfflineEntry>() { entry },
                KeepOfflineEntryInfo = keepOfflineEntryInfo
            };
            operation.AddToDefaultQueue();
            return operation;
        }

        /// <summary>
        /// Start the upload process.
        /// </summary>
        /// <param name="entry">Offline entries.</param>
        /// <param name="keepOfflineEntryInfo">If keepOfflineEntryInfo = true, the offline entry info is kept in the database; otherwise the local files and their cache are removed.</param>
        /// <returns>the upload operation.</returns>
        public static OfflineUploadOperation UploadFile(List<OfflineEntry> entry, bool keepOfflineEntryInfo = true)
        {
            var operation = new OfflineUploadOperation()
            {
                Entries = entry,
                KeepOfflineEntryInfo = keepOfflineEntryInfo
            };
            operation.AddToDefaultQueue();
            return operation;
        }

        /// <summary>
        /// The queue cannot await an async void method, so completion is signalled only through
        /// IsDone. Entries without a local file are not uploaded but still go through
        /// PreFinishAsync. Any exception is caught and ignored, and IsDone is still set. An
        /// exception partway through the list skips the remaining entries and the pre-finish step.
        /// </summary>
        protected override async void Start()
        {
            try
            {
                foreach (var item in Entries)
                {
                    if (Mvx.IoCProvider.Resolve<IMvxFileStore>().Exists(item.OfflineFilePath))
                    {
                        // The upload route is chosen from the manager setting, which is read again
                        // for each entry.
                        if(Mvx.IoCProvider.Resolve<IRwsManager>().ShouldUseRwsUpload)
                        {
                            await UploadRWSAsync(item);
                        }
                        else
                        {
                            await UploadAsyc(item);
                        }
                    } 
                }

                await PreFinishAsync();
            }
            catch
            {
            }

            IsDone = true;
        }

        /// <summary>
        /// The steps are chained through response callbacks: begin upload, get the URL for part 1,
        /// send the bytes, end the upload, then check in. Awaiting this method finishes when the
        /// chain is done or a step returns an error.
        /// </summary>
        public async Task UploadRWSAsync(OfflineEntry entry)
        {
            var filename = entry.Entity.Name;
            var mimeType = MimeTypeUtil.GetMimeType(entry.Entity.Extension);
            byte[] content = null;
            if (content == null)
            {
                Mvx.IoCProvider.Resolve<IMvxFileStore>().TryReadBinaryFile(entry.OfflineFilePath, out content);
            }

            // Ticks are 100-nanosecond units, so dividing by 10000 gives milliseconds counted from
            // year 1, not from the Unix epoch; for example, one second is 10,000,000 ticks, giving
            // 1000. fileSize is the whole file because it is sent as a single part.
            BeginCloudUploadWS beginUploadWS = new BeginCloudUploadWS()
            {
                RequestData = new BeginCloudUploadItems()
                {
                    filename = filename,
                    mimeType = mimeType,
                    lastModifiedTime = entry.Entity.OfflineCopiedDate.Ticks/10000,
                    fileSize = content.Length
                }
            };

            // Set to false by the first step that fails, or to the end request's result. Awaiting
            // it below waits for the whole chain; the bool is not passed on to the caller.
            var done = new TaskCompletionSource<bool>();

            // Get multi_part Upload ID
            beginUploadWS.AddResponseCallback(async res =>
            {
                // A reply without error but with null data also stops the chain.
                if (res.HasError || res.ResponseData == null)
                {
                    done.TrySetResult(false);
                    return;
                }
                var uploadIdPackage = res.ResponseData;

                GetCloudUploadUrlWS getUrlWS = new GetCloudUploadUrlWS()
                {
                    RequestData = new GetCloudUploadUrlItems()
                    {
                        fileToken = uploadIdPackage.fileToken,
                        partNumber = 1,
                        uploadId = uploadIdPackage.uploadId
                    }
                };

                getUrlWS.AddResponseCallback(async urlRes =>
                {
                    if (urlRes.HasError || urlRes.ResponseData == null)
                    {
                        done.TrySetResult(false);
                        return;
                    }
                    var uploadUrl = urlRes.ResponseData;

                    // The URL returned for part 1 is where the raw bytes go; the reply to this
                    // request carries the ETag that the end request needs.
                    UploadFileWS UploadFilePartWS = new UploadFileWS(uploadUrl)
                    {
                        RequestBody = content
                    };

                    UploadFilePartWS.AddResponseCallback(async uploadFilePartRes =>
                    {
                        if (uploadFilePartRes.HasError || uploadFilePartRes.ResponseData == null)
                        {
                            done.TrySetResult(false);
                            return;
                        }
                        var eTag = uploadFilePartRes.ResponseData;

                        EndCloudUploadWS endWS = new EndCloudUploadWS();

                        // The ETag array has one element because the file was sent as part 1 only.
                        endWS.RequestData = new EndCloudUploadItems()
                        {
                            fileToken = uploadIdPackage.fileToken,
                            partEtags = new string[] { eTag },
                            uploadId = uploadIdPackage.uploadId
                        };

                        endWS.AddResponseCallback(async endRes =>
                        {
                            // Check-in is sent only when the end request succeeds, and its own
                            // result is not checked.
                            if (!endRes.HasError)
                            {
                                var uploadToken = uploadIdPackage.fileToken;
                                await new CheckInEntryWS()
                                {
                                    RequestData = new CheckInEntryRequest()
                                    {
                                        entryID = entry.Entity.EntryID,
                                        comment = "",
                                        uploadToken = uploadToken
                                    }
                                }.SendAsync();
                            }
                            done.TrySetResult(!endRes.HasError);
                        });

                        await endWS.SendAsync();
                    });

                    await UploadFilePartWS.SendAsync();
                });

                await getUrlWS.SendAsync();
            });

            await beginUploadWS.SendAsync();
            // Sending only starts the chain; the later steps run in the callbacks, so this await
            // waits for the chain to finish.
            await done.Task;
        }

        private async Task UploadAsyc(OfflineEntry entry)
        {
            FileUploadWS _eDocUploadWs = new FileUploadWS();

            _eDocUploadWs.Files.Add(new FileUploadRequestEntry
            {
                FileName = entry.Entity.Name,
                ContentPath = entry.OfflineFilePath,
                Token = ""
            });

            if(!await _eDocUploadWs.SendAsync())
            {
                // Index 0 holds the reply for the single file added above.
                var uploadToken = _eDocUploadWs.ResponseData[0].Token;
                await new CheckInEntryWS()
                {
                    RequestData = new CheckInEntryRequest()
                    {
                        entryID = entry.Entity.EntryID,
                        comment = "",
                        uploadToken = uploadToken
                    }
                }.SendAsync();
            }
        }

        /// <summary>
        /// The refresh sends the ids of all entries in one request, including entries that were
        /// skipped for having no local file; ShouldShowAlert is false, so it shows no alert.
        /// </summary>
        private async Task PreFinishAsync()
        {
            //refresh server records
            await new GetEntryInfoWithCheckWS()
            {
                RequestData = new GetEntryInfoRequest()
                {
                    entryIds = Entries.Select(x => x.Entity.EntryID).ToList(),
                },
                ShouldShowAlert = false
            }.SendAsync();

            foreach (var item in Entries)
            {
                //save checksum
                if (KeepOfflineEntryInfo)
                {
                    // With an empty path the stored checksum is kept as is; otherwise the checksum
                    // is computed from the file at its native path.
                    var offlineCheckSum = string.IsNullOrEmpty(item.OfflineFilePath) ? item.OfflineFileCheckSum : Mvx.IoCProvider.Resolve<IFileSystemUtil>().GetCheckSum(Mvx.IoCProvider.Resolve<IMvxFileStore>().NativePath(item.OfflineFilePath));
                    Mvx.IoCProvider.Resolve<IOfflineManager>().SaveEntryInfo(item.Entity.EntryID, item.OfflineFilePath, offlineCheckSum, item.EdocModifyTime, item.Removed);
                }
                else
                {
                    if (Mvx.IoCProvider.Resolve<IMvxFileStore>().Exists(item.OfflineFilePath))
                    {
                        Mvx.IoCProvider.Resolve<IMvxFileStore>().DeleteFile(item.OfflineFilePath);
                    }
                    // The entry is loaded again from the entry manager. Its repository id and
                    // entry id form the cache key; for example, repository 3 and entry 42 give
                    // "repoId=3&id=42".
                    var entry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(item.Entity.EntryID, null);
                    var cache = new FileCacheRequest(entry.Entity.EntryID, FileCacheType.Edoc, "repoId=" + entry.Entity.RepositoryID + "&id=" + entry.Entity.EntryID);
                    Mvx.IoCProvider.Resolve<IFileCacheManager>().RemoveFile(cache, true);
                }
            }
        }
    }

    /// <summary>
    /// Operation for polling and sync.
    /// </summary>
    [BuildOwnQueue(1)]
    public class PollDocChangeOperation : ConcurrentOperation
    {
        /// <summary>
        /// The single instance shared by StartPolling and StopPolling; null means polling is not
        /// running.
        /// </summary>
        private static PollDocChangeOperation _currentOperation;

        public static DateTime LastSyncTime { get; set; }

        private PclTimer _timer;

        /// <summary>
        ///  Start the polling process.
        /// </summary>
        public static PollDocChangeOperation StartPolling()
        {
            // Later calls return the same instance, so these methods never queue a second polling
            // operation while one exists.
            if (_currentOperation == null)
            {
                _currentOperation = new PollDocChangeOperation();
                _currentOperation.AddToDefaultQueue();
            }

            return _currentOperation;
        }

        /// <summary>
        /// Stop the polling process.
        /// </summary>
        public static void StopPolling() {
            // Stop disposes the timer and sets IsDone. Clearing the field lets the next
            // StartPolling create and queue a new instance.
            if (_currentOperation != null)
            {
                _currentOperation.Stop();
                _currentOperation = null;
            }

        }

        protected override void Start()
        {
            // The period is multiplied by 1000 * 60 before it goes to the timer; for example, 5
            // gives 300000. A value of zero or less is replaced by 60, and that 60 is also saved
            // back to the settings.
            var pollTime = Mvx.IoCProvider.Resolve<IUserSettingsManager>().PollPeriod;
            // The timer is created only once per instance, so a repeated Start does not add a
            // second one.
            if (_timer == null)
            {
                if (pollTime <= 0)
                {
                    pollTime = 60;
                    Mvx.IoCProvider.Resolve<IUserSettingsManager>().PollPeriod = 60;
                }
                _timer = new PclTimer(state => {
                    Mvx.IoCProvider.Resolve<IOfflineManager>().SyncOfflineDocument(false, false);
                }, null, 0, pollTime* 1000 * 60);
            }
        }

        /// <summary>
        /// Called only from StopPolling. Setting IsDone here is the only way this operation
        /// completes, so it holds its queue slot for as long as polling runs.
        /// </summary>
        private void Stop()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }

            IsDone = true;
        }
    }
}
