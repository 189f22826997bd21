/*
 * Keeps a disk cache of downloaded files keyed by FileCacheRequest, with an in-memory header map
 * mirrored to a FileCacheRepository. RequestFile and RequestFiles answer at once from a cached
 * header whose file still exists; otherwise the caller's callbacks join a per-request waiting
 * list, and only the first waiter starts a download. When that download completes, the bytes are
 * stored in a fresh GUID-named folder, a header is recorded and every waiter is called back. Files
 * can also be stored directly from bytes or a stream. A timer drains a queue of paths awaiting
 * deletion and evicts the least recently accessed header. Many map changes go through the
 * inherited lock helpers, and the running-operation map has a lock of its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.DataAccessLayer;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Annotation;
using Obnevio.Mobile.Core.Network.Document;
using Obnevio.Mobile.Core.Network.Edoc;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Exceptions;
using MvvmCross.Plugin.File;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers
{
    /// <summary>
    /// Shared cache service; the inherited LockableObject helpers (RunSyncWithLock,
    /// RunAsyncWithLock, RunSyncOrAsyncWithLock) wrap most changes to the request and header maps.
    /// </summary>
    public class FileCacheManager : LockableObject, IFileCacheManager
    {
        /// <summary>
        /// Public constant with the same value as the constructor's default cacheFolder argument;
        /// the instance itself always works with the _cacheFolder field.
        /// </summary>
        public static readonly string CacheFolder = "_Caches";

        /// <summary>
        /// Backing field for the lazily created singleton; it stays null until Instance is first
        /// read.
        /// </summary>
        private static FileCacheManager _instance;
        /// <summary>
        /// First access builds the cache with a 500-file limit, a one-day age limit and the default
        /// cache name and folder; later reads return the same object.
        /// </summary>
        public static FileCacheManager Instance
        {
            get
            {
                return _instance ?? (_instance = new FileCacheManager(maxFileCount: 500,
                                                                      maxFileAge: TimeSpan.FromDays(1)));
            }
        }

        /// <summary>
        /// 60 * 1000 = 60000; passed as both timing arguments of the periodic timer, so each tick
        /// runs one eviction check and one queued deletion.
        /// </summary>
        private const int PeriodSaveInterval = 60 * 1000;

        /// <summary>
        /// Relative folder, inside whichever file store is in use, that holds one GUID-named
        /// subfolder per stored file.
        /// </summary>
        private readonly string _cacheFolder;
        private readonly string _cacheName;
        /// <summary>
        /// Header count above which DeleteOldestOneIfTooManyFiles starts evicting, one header per
        /// timer tick.
        /// </summary>
        private readonly int _maxFileCount;
        /// <summary>
        /// Headers older than this (measured from WhenDownloadedUtc) are dropped at construction,
        /// except offline edocs.
        /// </summary>
        private readonly TimeSpan _maxFileAge;

        /// <summary>
        /// Requests with a download in flight, each mapped to every caller waiting on it; a
        /// request's first entry is what starts the network call, and later entries only wait.
        /// </summary>
        private readonly Dictionary<FileCacheRequest, List<CallbackPair>> _downloadingRequests = new Dictionary<FileCacheRequest, List<CallbackPair>>();
        /// <summary>
        /// In-memory index of cached files, loaded from the repository at construction; its keys
        /// are the FileCacheRequest objects that first stored each entry.
        /// </summary>
        private readonly Dictionary<FileCacheRequest, FileCacheHeader> _fileHeaders;
        /// <summary>
        /// Paths collected by the batch path so RequestFiles can tell when every request in a batch
        /// has a file; entries are removed together with their headers.
        /// </summary>
        private readonly Dictionary<FileCacheRequest, string> _localPathCache = new Dictionary<FileCacheRequest, string>();

        private readonly FileCacheRepository _repo = new FileCacheRepository();
        /// <summary>
        /// Paths waiting to be deleted from disk; DeleteNextUnneededFile removes at most one per
        /// timer tick.
        /// </summary>
        private readonly List<string> _toDeleteFiles = new List<string>();
        private readonly PclTimer _periodicTaskTimer;

        /// <summary>
        /// Default store for cached files; DeleteFiles and the store methods switch to
        /// IDeviceExternalFileStore for external entries.
        /// </summary>
        private readonly ISecureFileStore _localFileStore = Mvx.IoCProvider.Resolve<ISecureFileStore>();
        private readonly ISecurityUtil _securityUtil = Mvx.IoCProvider.Resolve<ISecurityUtil>();
        private readonly IStringUtil _stringUtil = Mvx.IoCProvider.Resolve<IStringUtil>();

        /// <summary>
        /// Single-slot gate that serializes the two public Store...Async methods against each
        /// other; the download path calls DoStoreFileWithContent without it.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1);

        /// <summary>
        /// The constructor does the startup work in order: make sure the folder exists, load
        /// headers, queue expired files, then queue files that no header points to. The unindexed
        /// scan runs after the expiry pass, so it compares against the already trimmed header set.
        /// </summary>
        public FileCacheManager(string cacheName = "_LFMobileCache",
                                string cacheFolder = "_Caches",
                                int maxFileCount = 500,
                                TimeSpan? maxFileAge = null)
        {
            this._cacheName = cacheName;
            this._cacheFolder = cacheFolder;
            this._maxFileCount = maxFileCount;
            // A null maxFileAge falls back to one day, the same value Instance passes explicitly.
            if (maxFileAge != null)
            {
                this._maxFileAge = maxFileAge.Value;
            }
            else
            {
                this._maxFileAge = TimeSpan.FromDays(1);
            }
            this.EnsureCacheFolderExists();
            this._fileHeaders = this.LoadHeaders();
            this.QueueOutOfDateFilesForDelete();
            this.QueueUnindexedFilesForDelete();

            // The timer is created last, so the first periodic pass already sees loaded headers
            // and the startup delete queue.
            this._periodicTaskTimer = new PclTimer((x) =>
            {
                this.DoPeriodicTasks();
            }, null, PeriodSaveInterval, PeriodSaveInterval);
        }

        /// <summary>
        /// Running download operations per request, so cancellation can reach them; every access
        /// takes lock(_operationCache) rather than the inherited lock.
        /// </summary>
        private readonly Dictionary<FileCacheRequest, ConcurrentOperation> _operationCache = new Dictionary<FileCacheRequest, ConcurrentOperation>();

        /// <summary>
        /// For example, with the one-day limit a non-offline-edoc header downloaded 25 hours ago is
        /// removed from memory and from the repository right away, and its path is queued; the file
        /// itself is deleted later by the timer.
        /// </summary>
        private void QueueOutOfDateFilesForDelete()
        {
            var now = DateTime.UtcNow;

            //note: offline edoc has its own clean up option in settings, and if user is offline we don't want to delete downloaded offline edocs
            var toRemove = _fileHeaders.Where(x => x.Key.Type != FileCacheType.OfflineEdoc && now - x.Value.WhenDownloadedUtc > _maxFileAge).ToList();
            foreach (var pair in toRemove)
            {
                _fileHeaders.Remove(pair.Key);
                _repo.DeleteEntity(pair.Value.Id);
            }

            RunSyncOrAsyncWithLock(() => { _toDeleteFiles.AddRange(toRemove.Select(x => x.Value.LocalPath)); }, null);
        }

        /// <summary>
        /// Lists the files directly returned by GetFilesIn for the cache folder and queues each one
        /// whose path is not exactly equal to some header's LocalPath.
        /// </summary>
        private void QueueUnindexedFilesForDelete()
        {
            var allFiles = _localFileStore.GetFilesIn(_cacheFolder);
            var cachedFiles = new Dictionary<string, FileCacheHeader>();
            // Builds a path lookup so each file on disk is checked in constant time; if two
            // headers shared a path, the later one would simply overwrite the earlier.
            foreach (var pair in _fileHeaders)
            {
                cachedFiles[pair.Value.LocalPath] = pair.Value;
            }

            var toDelete = allFiles.Where(file => !cachedFiles.ContainsKey(file)).ToList();

            RunSyncOrAsyncWithLock(() => { _toDeleteFiles.AddRange(toDelete); }, null);
        }

        private void EnsureCacheFolderExists()
        {
            _localFileStore.EnsureFolderExists(_cacheFolder);
        }

        /// <summary>
        /// Rebuilds each FileCacheRequest key from the stored EntryId, Type and Parameter, with
        /// NeedEncryption copied from IsEncrypted. When two stored headers map to the same key,
        /// only the one with the later WhenDownloadedUtc is kept, and the other is deleted from
        /// disk and from the repository at once.
        /// </summary>
        private Dictionary<FileCacheRequest, FileCacheHeader> LoadHeaders()
        {

            var result = new Dictionary<FileCacheRequest, FileCacheHeader>();
            foreach (var h in _repo.GetEntities())
            {
                var request = new FileCacheRequest(h.EntryId, h.Type, h.Parameter);
                request.NeedEncryption = h.IsEncrypted;

                if (result.ContainsKey(request))     //Just in case database is misterious filled with multiple header with same FileCacheRequest
                {
                    //keep recent one
                    if (result[request].WhenDownloadedUtc < h.WhenDownloadedUtc)
                    {
                        // The stored entry is older: its file, including its parent folder, and
                        // its row are removed, and the newer header takes the slot.
                        DeleteFiles(new List<string>() { result[request].LocalPath }, true, result[request].IsSavedOnExternalDrive);
                        _repo.DeleteEntity(result[request].Id);

                        result[request] = h;
                    }
                    else
                    {
                        // The incoming header is the older one (or ties), so it is the one
                        // discarded and the existing entry stays.
                        DeleteFiles(new List<string>() { h.LocalPath }, true, result[request].IsSavedOnExternalDrive);
                        _repo.DeleteEntity(h.Id);
                    }
                }
                else
                    result.Add(request, h);
            }

            return result;
        }

        /// <summary>
        /// Runs on every timer tick: at most one eviction and at most one physical deletion per
        /// tick.
        /// </summary>
        private void DoPeriodicTasks()
        {
            DeleteOldestOneIfTooManyFiles();
            DeleteNextUnneededFile();
        }

        /// <summary>
        /// Evicts a single header per call. For example, with 503 headers and a limit of 500, three
        /// ticks pass before the count is back at 500.
        /// </summary>
        private void DeleteOldestOneIfTooManyFiles()
        {
            RunSyncWithLock(() =>
            {
                if (_fileHeaders.Count <= _maxFileCount)
                    return;

                if (_fileHeaders.Count == 0)
                    return;

                // Linear scan for the smallest WhenLastAccessedUtc, starting from the first entry;
                // ties keep the earlier one in enumeration order.
                var toRemove = _fileHeaders.FirstOrDefault();
                foreach (var pair in _fileHeaders)
                {
                    if (pair.Value.WhenLastAccessedUtc < toRemove.Value.WhenLastAccessedUtc)
                        toRemove = pair;
                }

                // Only the header and the row are removed here; the file goes to the delete queue
                // so the disk work happens on a later tick.
                _fileHeaders.Remove(toRemove.Key);
                _toDeleteFiles.Add(toRemove.Value.LocalPath);
                _repo.DeleteEntity(toRemove.Value.Id);
            });
        }

        /// <summary>
        /// Reads the head of the queue under the lock, but touches the disk outside it, so a slow
        /// delete does not hold the lock.
        /// </summary>
        private void DeleteNextUnneededFile()
        {
            string nextFileToDelete = string.Empty;
            RunSyncWithLock(() =>
            {
                nextFileToDelete = _toDeleteFiles.FirstOrDefault();
            });

            if (string.IsNullOrEmpty(nextFileToDelete))
                return;

            try
            {
                if (_localFileStore.Exists(nextFileToDelete))
                    _localFileStore.DeleteFile(nextFileToDelete);

                // The path leaves the queue only after the delete succeeds; if the delete throws,
                // the path stays at the head of the queue and is retried on the next tick.
                RunSyncWithLock(() => { _toDeleteFiles.Remove(nextFileToDelete); });
            }
            catch (Exception ex)
            {
                //note: this can happen on Windows platform when waiting for C# stream garbage collected (when underlying file handle is released)
                if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                    Mvx.IoCProvider.Resolve<INLogUtil>().Warn(String.Format("Problem seen deleting file {0} problem {1}", nextFileToDelete, ex.ToLongString()));
            }
        }


        /// <summary>
        /// Skipped on iOS. For each encrypted header, resolves the native path from the external or
        /// the default store and hands it with the key's Iv to MigrateFile. A failure on one file
        /// is swallowed, so the remaining files are still processed.
        /// </summary>
        public void UpgradeSecurity()
        {
            if (BaseApp.Platform != PlatformType.iOS)
            {
                foreach (var pair in _fileHeaders)
                {
                    try
                    {
                        var request = pair.Key;
                        var header = pair.Value;
                        if (header.IsEncrypted)
                        {
                            var path = (header.IsSavedOnExternalDrive ? Mvx.IoCProvider.Resolve<IDeviceExternalFileStore>() : Mvx.IoCProvider.Resolve<IMvxFileStore>()).NativePath(header.LocalPath);
                            Mvx.IoCProvider.Resolve<ISecurityUtil>().MigrateFile(path, request.Iv);
                        }
                    }
                    catch (Exception) { }
                }
            }
        }


        #region -----From network-----

        /// <summary>
        /// Pure membership test against the in-memory headers; it does not check that the file
        /// still exists on disk.
        /// </summary>
        public bool IsFileCacheExisted(FileCacheRequest request)
        {
            if (_fileHeaders == null)
                return false;

            return _fileHeaders.ContainsKey(request);
        }

        /// <summary>
        /// Returns null when nothing is cached, otherwise the NeedEncryption flag of the stored
        /// key, not of the argument. That stored flag came either from the first request that
        /// stored the file or from IsEncrypted when headers were loaded.
        /// </summary>
        public bool? IsFileCacheEncrypted(FileCacheRequest request)
        {
            if (!IsFileCacheExisted(request))
                return null;

            return _fileHeaders.Keys.First(r => r.Equals(request)).NeedEncryption;
        }

        /// <summary>
        /// With forceRefresh, forceDownload or preferCache false, the cached copy is removed first
        /// and the request is reissued once that Task completes. The reissued call passes only five
        /// arguments, so the flags fall back to their defaults and it does not loop. Otherwise
        /// runAsync only chooses which lock helper runs DoRequestFile.
        /// </summary>
        public void RequestFile(FileCacheRequest request, Action<Result> success, Action<Error> error = null,
                                Action<Progress> progress = null, bool runAsync = true, bool forceRefresh = false, bool preferCache = true, bool forceDownload = false)
        {
            if (forceRefresh || forceDownload || !preferCache)
            {
                RemoveFile(request, false).ContinueWith(t => RequestFile(request, success, error, progress, runAsync));
                return;
            }
            if (runAsync)
                RunAsyncWithLock(() => { DoRequestFile(request, success, error, progress); });
            else
                RunSyncWithLock(() => { DoRequestFile(request, success, error, progress); });
        }

        /// <summary>
        /// Batch form: success receives the local paths in the same order as requests, once all of
        /// them are available.
        /// </summary>
        public void RequestFiles(List<FileCacheRequest> requests, Action<List<string>> success, Action<Error> error,
                                 Action<Progress> progress = null)
        {
            RunAsyncWithLock(() => { DoRequestFiles(requests, success, error, progress); });
        }


        /// <summary>
        /// The store work runs on a pool thread through Task.Run while the semaphore is held, and
        /// the semaphore is released in finally even if storing throws.
        /// </summary>
        public async Task<Result> StoreFileWithContentAsync(FileCacheRequest request, byte[] content, string filename = "")
        {
            try
            {
                await _semaphoreSlim.WaitAsync();
                return await Task.Run(() =>
                {
                    return DoStoreFileWithContent(request, content, filename);
                });
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// For large file especially, this method is used to reduce memory usage. 
        /// </summary>
        public async Task<Result> StoreFileWithStreamAsync(FileCacheRequest request, Action<Stream> streamAction, string filename = "")
        {
            try
            {
                await _semaphoreSlim.WaitAsync();

                // DoStoreFileWithStreamAsync already moves the work to a pool thread; an encrypted
                // store still buffers the whole stream in memory, so the memory saving applies to
                // unencrypted files.
                return await DoStoreFileWithStreamAsync(request, streamAction, filename);
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }
        #endregion -----From network-----

        #region -----Remove files-----

        /// <summary>
        /// Cancels every in-flight HTTP request and clears the waiting lists without calling any
        /// waiter back. Then it deletes all rows, all files with their parent folders on both
        /// stores, and the in-memory maps.
        /// </summary>
        public void RemoveAllFiles()
        {
            RunAsyncWithLock(() =>
            {
                foreach (var r in _downloadingRequests.Keys)
                {
                    if (r.HttpRequest != null)
                    {
                        r.HttpRequest.Cancel();
                        r.HttpRequest = null;
                    }
                }
                _downloadingRequests.Clear();

                _repo.DeleteAll();

                // External and internal entries are deleted in two passes because DeleteFiles
                // works against one store per call.
                DeleteFiles(_fileHeaders.Where(kvp => kvp.Value.IsSavedOnExternalDrive).Select(x => x.Value.LocalPath), true, true);

                DeleteFiles(_fileHeaders.Where(kvp => !kvp.Value.IsSavedOnExternalDrive).Select(x => x.Value.LocalPath), true, false);
                 
                _fileHeaders.Clear();
                
                _localPathCache.Clear();
            });
        }

        /// <summary>
        /// Returns the Task from RunAsyncWithLock so callers such as RequestFile can continue after
        /// the removal. Any pending download for the request is cancelled first, which calls its
        /// waiters back with a null error.
        /// </summary>
        public Task RemoveFile(FileCacheRequest request, bool includeParentFolder = true)
        {
            return RunAsyncWithLock(() =>
            {
                DoCancelRequest(request);

                // FirstOrDefault on a dictionary yields a default pair when nothing matches, so a
                // null Value means nothing is cached.
                var toRemove = _fileHeaders.FirstOrDefault(x => x.Key.Equals(request));
                if (toRemove.Value != null)
                {
                    _repo.DeleteEntity(toRemove.Value.Id);
                    DeleteFiles(new List<string>() { toRemove.Value.LocalPath }, includeParentFolder, toRemove.Value.IsSavedOnExternalDrive);
                    _fileHeaders.Remove(toRemove.Key);

                    if (_localPathCache.ContainsKey(toRemove.Key))
                        _localPathCache.Remove(toRemove.Key);
                }
            });
        }

        /// <summary>
        /// Cancels matching downloads first, then deletes rows, files and in-memory entries for
        /// every cached key the predicate accepts.
        /// </summary>
        public void RemoveFilesWithPredicate(Func<FileCacheRequest, bool> predicate, bool includeParentFolder = true)
        {
            RunAsyncWithLock(() =>
            {
                DoCancelRequestWithPredicate(predicate);

                var toRemove = _fileHeaders.Where(x => predicate.Invoke(x.Key));
                // The Where result is never an IList, so it is copied to a list here; that
                // snapshot is required because the loop below removes keys from _fileHeaders.
                var enumerable = toRemove as IList<KeyValuePair<FileCacheRequest, FileCacheHeader>> ?? toRemove.ToList();
                foreach (var kvp in enumerable)
                {
                    _repo.DeleteEntity(kvp.Value.Id);
                }

                DeleteFiles(enumerable.Where(kvp => kvp.Value.IsSavedOnExternalDrive).Select(x => x.Value.LocalPath), includeParentFolder, true);
                DeleteFiles(enumerable.Where(kvp => !kvp.Value.IsSavedOnExternalDrive).Select(x => x.Value.LocalPath), includeParentFolder, false);

                foreach (var pair in enumerable.ToList())
                {
                    _fileHeaders.Remove(pair.Key);

                    if (_localPathCache.ContainsKey(pair.Key))
                        _localPathCache.Remove(pair.Key);
                }
            });
        }

        /// <summary>
        /// Reads the header map without taking the lock and without checking the disk; returns null
        /// when the request is not cached.
        /// </summary>
        public string GetLocalPath(FileCacheRequest req)
        {
            if (_fileHeaders.ContainsKey(req))
            {
                return _fileHeaders[req].LocalPath;
            }

            return null;

        }


        #endregion -----Remove files-----


        /// <summary>
        /// The location alone does not say which store holds it, so deletion is attempted on both,
        /// then every header pointing at exactly that path is dropped. External deletion is skipped
        /// if no external store is registered.
        /// </summary>
        public void RemoveFileAtLocation(string location, bool includeParentFolder = true)
        {
            RunAsyncWithLock(() =>
            {
                DeleteFiles(new List<string>() { location }, includeParentFolder, true);
                DeleteFiles(new List<string>() { location }, includeParentFolder, false);
                var toRemove = _fileHeaders.Where(x => x.Value?.LocalPath == location);

                var enumerable = toRemove as IList<KeyValuePair<FileCacheRequest, FileCacheHeader>> ?? toRemove.ToList();
                foreach (var kvp in enumerable)
                {
                    _repo.DeleteEntity(kvp.Value.Id);
                }
                foreach (var pair in enumerable.ToList())
                {
                    _fileHeaders.Remove(pair.Key);
                    if (_localPathCache.ContainsKey(pair.Key))
                        _localPathCache.Remove(pair.Key);
                }
            });
        }

        /// <summary>
        /// Cancels a single request through the lock helper; waiters receive an error callback with
        /// a null Error.
        /// </summary>
        public void CancelRequest(FileCacheRequest request)
        {
            RunAsyncWithLock(() =>
            {
                DoCancelRequest(request);
            });
        }

        public void CancelRequestWithPredicate(Func<FileCacheRequest, bool> predicate)
        {
            RunAsyncWithLock(() =>
            {
                DoCancelRequestWithPredicate(predicate);
            });
        }

        /// <summary>
        /// Page Id by default supposes from entry type, but when download whole document, it could have the same cached item with the same entry Id, so need to re-arrange to prevent it
        /// </summary>
        public void RearrangePages(Dictionary<int, int> map, Func<FileCacheRequest, bool> filter)
        {
            RunAsyncWithLock(() =>
            {
                if (_fileHeaders.Count > 0)
                {
                    // Matching entries are removed before their PageId changes and then re-added,
                    // because changing a field of a key while it sits in the dictionary could
                    // leave it unreachable if equality uses PageId.
                    var pairsToRearrange = _fileHeaders.Where(kvp => filter(kvp.Key) && map.ContainsKey(kvp.Key.PageId)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                    foreach (var pair in pairsToRearrange.Keys)
                        _fileHeaders.Remove(pair);

                    foreach (var pair in pairsToRearrange.ToList())
                    {
                        int newPageId = map[pair.Key.PageId];
                        if (newPageId != -1)
                        {
                            pair.Key.PageId = newPageId;
                            pair.Value.PageId = newPageId;
                            _fileHeaders[pair.Key] = pair.Value;
                        }
                    }

                    // All matched headers are written back, including those mapped to -1, which
                    // keep their old PageId.
                    _repo.SaveAllEntities(pairsToRearrange.Values.ToList());
                }

                // In-flight downloads are moved the same way: -1 cancels the HTTP request and
                // drops the waiters without calling them, any other value re-keys the waiting list
                // under the new PageId.
                if (_downloadingRequests.Count > 0)
                {
                    var movedRequests = new List<KeyValuePair<FileCacheRequest, List<CallbackPair>>>();
                    foreach (var request in _downloadingRequests.Keys.Where(r => filter(r) && map.ContainsKey(r.PageId)).ToList())
                    {
                        var callbacks = _downloadingRequests[request];
                        _downloadingRequests.Remove(request);

                        int newPageId = map[request.PageId];
                        if (newPageId == -1)
                        {
                            if (request.HttpRequest != null)
                            {
                                request.HttpRequest.Cancel();
                                request.HttpRequest = null;
                            }
                        }
                        else
                        {
                            request.PageId = newPageId;
                            movedRequests.Add(new KeyValuePair<FileCacheRequest, List<CallbackPair>>(request, callbacks));
                        }
                    }
                    foreach (var moved in movedRequests)
                    {
                        _downloadingRequests[moved.Key] = moved.Value;
                    }
                }
            });


        }

        #region -----Do Action-----

        /// <summary>
        /// Serves a cache hit synchronously. On a miss it registers the caller, and the first
        /// registrant starts either a web-page download (offline forms and tasks) or a single-file
        /// download; completion later arrives through the operation callbacks or
        /// FileDownloadCallBack.
        /// </summary>
        private void DoRequestFile(FileCacheRequest request, Action<Result> success, Action<Error> error,
                                   Action<Progress> progress = null)
        {
            FileCacheHeader header;
            if (_fileHeaders.TryGetValue(request, out header))
            {
                // External entries are not checked here because _localFileStore is the internal
                // store; an internal header whose file vanished is dropped and treated as a miss.
                if (!header.IsSavedOnExternalDrive && !_localFileStore.Exists(header.LocalPath))
                {
                    _fileHeaders.Remove(request);
                    try
                    {
                        _repo.DeleteEntity(header.Id);
                    }
                    catch (Exception) { }
                }
                else
                {
                    // Refreshing the access time keeps this entry away from least-recently-used
                    // eviction.
                    header.WhenLastAccessedUtc = DateTime.UtcNow;
                    DoFilePathCallback(header, success, error);
                    return;
                }
            }

            if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                Mvx.IoCProvider.Resolve<INLogUtil>().Trace(string.Empty + "Request File From Network: " + request);

            List<CallbackPair> toCallback;
            if (!_downloadingRequests.TryGetValue(request, out toCallback))
            {
                toCallback = new List<CallbackPair>();
                _downloadingRequests.Add(request, toCallback);
            }

            toCallback.Add(new CallbackPair(success, error, progress));

            //only request first time
            if (toCallback.Count == 1)
            {
                // With no HTTP request attached, the caller stays registered but nothing starts a
                // download.
                if (request.HttpRequest == null)
                    return;

                if (request.Type == FileCacheType.OfflineForm || request.Type == FileCacheType.OfflineTask)
                {
                    Guid newGuid = Guid.NewGuid();
                    string guidFolderName = "";
                    string guidFolderPath = "";
                    string indexPagePath = "";
                    bool includedGuidFolderAlready = false;

                    // Picks a GUID whose folder does not yet exist, so every offline page set gets
                    // a private folder.
                    while (!includedGuidFolderAlready)
                    {
                        guidFolderName = newGuid.ToString("N");
                        guidFolderPath = _localFileStore.PathCombine(_cacheFolder, guidFolderName);
                        indexPagePath = _localFileStore.PathCombine(guidFolderPath, "index.html");
                        if (!_localFileStore.FolderExists(guidFolderPath))
                            includedGuidFolderAlready = true;
                        else
                            newGuid = Guid.NewGuid();
                    }

                    _localFileStore.EnsureFolderExists(guidFolderPath);

                    // The server root "/" becomes index.html; other resources are written under
                    // the GUID folder only if StaysWithinFolder accepts their relative path, and
                    // anything else is silently skipped.
                    var operation = WebPageDownloadOperation.DownloadWebPage(request.HttpRequest, (relativePath, fileStringContent) =>
                    {
                        if (relativePath == "/")
                            _localFileStore.WriteFile(indexPagePath, fileStringContent);
                        else if (StaysWithinFolder(relativePath))
                        {
                            _localFileStore.EnsureFolderExistsRecursive(guidFolderPath + relativePath);
                            _localFileStore.WriteFile(guidFolderPath + relativePath, fileStringContent);
                        }
                    }, (relativePath, fileRawContent) =>
                    {
                        if (relativePath == "/")
                            _localFileStore.WriteFile(indexPagePath, fileRawContent);
                        else if (StaysWithinFolder(relativePath))
                        {
                            _localFileStore.EnsureFolderExistsRecursive(guidFolderPath + relativePath);
                            _localFileStore.WriteFile(guidFolderPath + relativePath, fileRawContent);
                        }
                    }, oper =>
                    {
                        lock (_operationCache)
                        {
                            _operationCache.Remove(request);
                        }

                        // On success, every waiter gets the index page path plus the finished
                        // operation; no header is recorded, so this content is not found as a
                        // cache hit later.
                        if (!oper.HasError)
                        {
                            if (_downloadingRequests.ContainsKey(request))
                            {
                                var callbacks = _downloadingRequests[request];
                                _downloadingRequests.Remove(request);

                                foreach (var pair in callbacks)
                                {
                                    pair.Success.Invoke(request, new Result { Path = indexPagePath, RelatedOperation = oper });
                                }
                            }
                        }
                        else
                        {
                            this.OnDownloadError(request, oper.Error);
                        }
                    }, (total, downloaded) =>
                    {
                        foreach (var callback in _downloadingRequests[request])
                        {
                            callback.Progress.Invoke(request, new Progress()
                            {
                                TotalFiles = total,
                                DownloadedFiles = downloaded
                            });
                        }
                    });

                    // On cancel, the GUID folder name is queued for deletion, the operation is
                    // forgotten and waiters get a null error.
                    operation.OperationCanceled += (sender, e) =>
                    {
                        RunSyncWithLock(() => { _toDeleteFiles.Add(guidFolderName); });

                        lock (_operationCache)
                        {
                            _operationCache.Remove(request);
                        }

                        OnDownloadError(request, null);
                    };

                    lock (_operationCache)
                    {
                        _operationCache[request] = operation;
                    }
                }
                else
                {
                    // FileDownloadCallBack finds the matching request when the response arrives,
                    // so the handler must be registered before the download starts.
                    request.HttpRequest.AddResponseCallback(FileDownloadCallBack);
                    // Byte progress goes only to this first caller's progress delegate; later
                    // waiters on the same request receive no byte progress.
                    request.HttpRequest.DownloadProgressChanged += (e) =>
                    {
                        if (progress != null)
                            progress(new Progress() { DownloadedBytesInCurrentFile = (int)e.BytesReceived, TotalBytesInCurrentFile = (int)e.TotalBytesToReceive });
                    };

                    // The third argument is true for Edoc and CheckOut requests except on iOS
                    // pads, following the comment on a temporary copy.
                    var operation = FileDownloadOperation.Download(request.Type, request.HttpRequest,
                                                                   //for offline edoc, we download temperary copy
                                                                   (request.Type == FileCacheType.Edoc || request.Type == FileCacheType.CheckOut) && !(BaseApp.Platform == PlatformType.iOS &&
                                                                                                                                                        BaseApp.Device == DeviceType.Pad) ,
                                                                   true);
                    operation.OperationCanceled += (sender, e) =>
                    {
                        lock (_operationCache)
                        {
                            _operationCache.Remove(request);
                        }

                        if (request.HttpRequest != null)
                        {
                            request.HttpRequest.RemoveResponseCallback(FileDownloadCallBack);
                            request.HttpRequest = null;
                        }

                        OnDownloadError(request, null);
                    };

                    lock (_operationCache)
                    {
                        _operationCache[request] = operation;
                    }

                    // With no IBackgroundUtil registered, the operation goes onto the default
                    // queue directly.
                    if (!Mvx.IoCProvider.CanResolve<IBackgroundUtil>())
                        operation.AddToDefaultQueue();
                    else
                        Mvx.IoCProvider.Resolve<IBackgroundUtil>().RunOperationBackgroundSafe(operation);
                }
            }
        }

        /// <summary>
        /// concurrentDownloadIndexes collects the positions of requests that are already cached or
        /// already have a waiter in flight; it is handed to MultiFileDownloadOperation with type
        /// and HTTP-request lists built in the same order as requests.
        /// </summary>
        private void DoRequestFiles(List<FileCacheRequest> requests, Action<List<string>> success, Action<Error> error,
                                    Action<Progress> progress = null)
        {
            var concurrentDownloadIndexes = new List<int>();
            int index = 0;
            foreach (var request in requests)
            {
                var hasFile = false;
                FileCacheHeader header;
                if (_fileHeaders.TryGetValue(request, out header))
                {
                    // As in the single request path, external-drive entries skip this
                    // existence check in the internal store.
                    if (!header.IsSavedOnExternalDrive && !_localFileStore.Exists(header.LocalPath))
                    {
                        _fileHeaders.Remove(request);
                        _repo.DeleteEntity(header.Id);
                    }
                    else
                    {
                        // A cache hit records its path in _localPathCache, which the batch
                        // completion check reads.
                        header.WhenLastAccessedUtc = DateTime.UtcNow;

                        concurrentDownloadIndexes.Add(index);

                        hasFile = true;
                        _localPathCache[request] = header.LocalPath;
                    }
                }

                if (!hasFile)
                {
                    List<CallbackPair> toCallback;
                    if (!_downloadingRequests.TryGetValue(request, out toCallback))
                    {
                        toCallback = new List<CallbackPair>();
                        _downloadingRequests.Add(request, toCallback);
                    }

                    // Each download success records its path and tests the whole batch. For
                    // example, with three requests where one was cached, the second download to
                    // finish sees all three keys and fires success with the paths in request
                    // order.
                    var pair = new CallbackPair(
                        (succeededReq, result) =>
                        {
                            _localPathCache[succeededReq] = result.Path;
                            if (requests.All(_localPathCache.ContainsKey))
                            {
                                if (success != null)
                                    success(requests.Select(req => _localPathCache[req]).ToList());
                            }
                        },
                        (failedReq, e) =>
                        {
                            // A single failure drops every batch request from the waiting lists
                            // and reports the error once per failed request.
                            RemoveRequest(requests);

                            if (error != null)
                                error(e);
                        }, null);

                    toCallback.Add(pair);

                    //only request first time
                    if (toCallback.Count > 1)
                    {
                        concurrentDownloadIndexes.Add(index);
                    }
                    else
                        request.HttpRequest.AddResponseCallback(this.FileDownloadCallBack);
                }

                index++;
            }

            // Everything was already cached, so success fires at once and no multi-file download
            // is started.
            if (requests.All(_localPathCache.ContainsKey))
            {
                success(requests.Select(req => _localPathCache[req]).ToList());
                return;
            }


            // On cancel, each request's response handler is detached, the waiting entries are
            // cleared and error receives null.
            MultiFileDownloadOperation.Download(requests.Select(r => r.Type).ToList(),
                                                requests.Select(r => r.HttpRequest).ToList(),
                                                concurrentDownloadIndexes,
                                                /*forOfflineEdoc*/true).OperationCanceled += (sender, e) =>
                                                                                           {
                                                                                               foreach (var req in requests)
                                                                                               {
                                                                                                   if (req.HttpRequest != null)
                                                                                                   {
                                                                                                       req.HttpRequest.RemoveResponseCallback(this.FileDownloadCallBack);
                                                                                                       req.HttpRequest = null;
                                                                                                   }
                                                                                               }

                                                                                               RemoveRequest(requests);

                                                                                               if (error != null)
                                                                                                   error(null);
                                                                                           };
        }


        /// <summary>
        /// Maps a finished web service back to its waiting request, forgets its operation and
        /// clears the HTTP reference. It then routes the response to OnDownloadError or
        /// OnDownloadSuccess.
        /// </summary>
        private void FileDownloadCallBack(IWebService result)
        {
            // A DownloadFileWS is matched through its exportEntryWS first; if nothing matches, the
            // outer service itself is tried.
            FileCacheRequest toTrigger = result is DownloadFileWS ?
                _downloadingRequests.Keys.FirstOrDefault(x => x.HttpRequest == ((DownloadFileWS)result).exportEntryWS) :
                _downloadingRequests.Keys.FirstOrDefault(x => x.HttpRequest == result);

            if (toTrigger == null && result is DownloadFileWS)
            {
                toTrigger = _downloadingRequests.Keys.FirstOrDefault(x => x.HttpRequest == result);
            }

            //sometimes the progress event is fired even after the file downloaded
            //we ignore it since the file has been been successfullly downloaded for now
            //this can happen when session has expired and we get an error for the request
            if (toTrigger == null)
                return;

            //remove it from current active operation list
            lock (_operationCache)
            {
                _operationCache.Remove(toTrigger);
            }


            toTrigger.HttpRequest = null;

            //if there's an error downloading the file, trigger the error event handlers and return
            if (result.HasError)
            {
                this.OnDownloadError(toTrigger, result.Error);
                return;
            }


            // A response with neither a body nor a spooled temp file is reported as an unknown
            // error.
            if (result.ResponseBody == null && string.IsNullOrEmpty(result.DownloadTempFilePath))
            {
                this.OnDownloadError(toTrigger, new Error { Message = Strings.UI_UNKNOWN });

                return;
            }

            try
            {
                // Quotes are trimmed from the suggested name. With no name, an extension from the
                // content type becomes a name such as ".pdf" (if MimeTypeUtil returns "pdf"),
                // which the store method treats as an extension only.
                var suggestFilename = result.ResponseSuggestedFilename?.Trim('"');
                if (string.IsNullOrWhiteSpace(suggestFilename))
                {
                    var extensionStr = MimeTypeUtil.GetExtension(result.ResponseContentType);
                    if (!string.IsNullOrWhiteSpace(extensionStr))
                    {
                        suggestFilename = "." + extensionStr;
                    }
                }

                if (NeedParseJson(result))
                {
                    this.OnDownloadSuccess(toTrigger, ConvertJsonToByte(result.ResponseData), suggestFilename, result.DownloadTempFilePath);
                }
                else
                {
                    this.OnDownloadSuccess(toTrigger, result.ResponseBody, suggestFilename, result.DownloadTempFilePath);
                }
            }

            catch (Exception e)
            {
                this.OnDownloadError(toTrigger, new Error(e));
            }
        }

        /// <summary>
        /// True only for RWS API calls of the three image-style services, whose ResponseData
        /// carries base64 text rather than raw bytes.
        /// </summary>
        private bool NeedParseJson(IWebService ws)
        {
            return ws is BaseWebService && ((BaseWebService)ws).IsRwsApiCall
                   && (ws is GetThumbnailnewWS || ws is GetStampImageDataNewWS || ws is GetTileDataNewWS );
        }

        /// <summary>
        /// Strips every double quote, then base64-decodes; for example "\"AAEC\"" becomes AAEC and
        /// decodes to the bytes 0, 1, 2.
        /// </summary>
        private byte[] ConvertJsonToByte(string s)
        {
            return Convert.FromBase64String(s.Replace("\"", ""));
        }

        /// <summary>
        /// Stores the content first and only then looks up the waiters. If the request was
        /// cancelled while storing, the file and header are still kept, the dialog is closed and no
        /// callback runs.
        /// </summary>
        private void OnDownloadSuccess(FileCacheRequest request, byte[] content, string suggestFilename, string tempFilePath)
        {
            //Adding save to storage to show Loading View Controller to let user know that the file is saving
            IDialogViewPresenter alertService = Mvx.IoCProvider.Resolve<IDialogViewPresenter>();
            List<CallbackPair> toCallback = null;
            string savingId = null;

            // A progress dialog is shown only for encrypted Edoc saves; savingId stays null for
            // every other type.
            if (request.Type == FileCacheType.Edoc && request.NeedEncryption)
            {
                savingId = alertService.ShowDialog<MessageDialogResult>(
                    new ProgressDialogViewModel()
                    {
                        Title = Strings.MSG_PLEASE_WAIT,
                        Message = Strings.MSG_SAVING,
                        CancelDisabled = false,
                    }, null);
            }
            var result = DoStoreFileWithContent(request, content, suggestFilename, tempFilePath);
            //*to dismiss the loading dialog(saving to storage) when dealing files that needs encryption
            if (!_downloadingRequests.ContainsKey(request))
            {
                alertService.CloseDialog(savingId);
                return;
            }
            alertService.CloseDialog(savingId);
            toCallback = _downloadingRequests[request];
            _downloadingRequests.Remove(request);

            if (toCallback == null)
                return;

            foreach (var pair in toCallback)
            {
                pair.Success.Invoke(request, result);
            }
        }

        /// <summary>
        /// The first delegate detaches the waiting list under the lock, and the second calls each
        /// waiter's Error with it. A request no longer waiting leaves the list null, so nothing is
        /// called; cancellations pass a null error.
        /// </summary>
        private void OnDownloadError(FileCacheRequest request, Error error)
        {
            List<CallbackPair> toCallback = null;
            RunSyncOrAsyncWithLock(() =>
            {
                if (!_downloadingRequests.ContainsKey(request))
                    return;

                toCallback = _downloadingRequests[request];
                _downloadingRequests.Remove(request);
            }, () =>
            {
                if (toCallback == null)
                    return;

                foreach (var pair in toCallback)
                {
                    pair.Error.Invoke(request, error);
                }
            });
        }

        /// <summary>
        /// Drops the waiting lists for the given requests without calling their callbacks.
        /// </summary>
        private void RemoveRequest(List<FileCacheRequest> requests)
        {
            RunSyncWithLock(() =>
            {
                foreach (var request in requests)
                {
                    if (_downloadingRequests.ContainsKey(request))
                        _downloadingRequests.Remove(request);
                }
            });
        }

        #region -----Store one file-----

        /// <summary>
        /// Chooses the store, creates a new GUID folder, derives a file name, writes to a .tmp file
        /// and moves it into place. It then replaces any in-memory header for the request and saves
        /// the header row.
        /// </summary>
        private Result DoStoreFileWithStream(FileCacheRequest request, Action<Stream> streamAction, string filename = "")
        {
            ISecureFileStore localFileStore = _localFileStore;
            var external = false;

            //for offline, we prefer to store on the local machine, instead of the removable device 08/2019
            if (request.Type == FileCacheType.OfflineEdoc)
            {
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UseDeviceExternalStorage.GetValueOrDefault())
                {
                    localFileStore = Mvx.IoCProvider.Resolve<IDeviceExternalFileStore>();
                    external = true;
                }
            }


            Guid newGuid = Guid.NewGuid();
            var guidFolderName = "";
            var guidFolderPath = "";
            var includedGuidFolderAlready = false;
            while (!includedGuidFolderAlready)
            {
                guidFolderName = newGuid.ToString("N");
                guidFolderPath = localFileStore.PathCombine(_cacheFolder, guidFolderName);
                if (!localFileStore.FolderExists(guidFolderPath))
                    includedGuidFolderAlready = true;
                else
                    newGuid = Guid.NewGuid();
            }


            localFileStore.EnsureFolderExists(guidFolderPath);

            // A name starting with "." is treated as just an extension. The fallback order is the
            // given name, then the entry's name looked up by EntryId, then the GUID folder name
            // plus that extension.
            bool filenameIsExtension = filename != null && filename.StartsWith(".");

            string saveAsFileName = !filenameIsExtension ? filename : "";

            //strange as it is, sometimes the receiving filename can be empty, in that case we use the entry name instead
            if (string.IsNullOrEmpty(saveAsFileName) && request.EntryId > 0)
            {
                saveAsFileName = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(request.EntryId, null).Entity.Name;
            }

            //we still can't find a valid name, use guidFolder + extension as the name instead
            if (string.IsNullOrEmpty(saveAsFileName))
            {
                saveAsFileName = guidFolderName;
                if (filenameIsExtension)
                    saveAsFileName += filename;
            }
            //replace inappropriate symbol. (Name replace also replaces same symbols later)
            saveAsFileName = saveAsFileName.Replace('/', '_');

            string savePath = localFileStore.PathCombine(guidFolderPath, saveAsFileName);
            //prevent same folder different file extension.
            if (request.Type == FileCacheType.Edoc &&
                !string.IsNullOrEmpty(request.Extension) &&
                !string.Equals(_stringUtil.GetExtension(savePath), request.Extension.TrimStart('.'), StringComparison.OrdinalIgnoreCase))
            {
                savePath = savePath + "." + request.Extension.TrimStart('.');
            }

            string tempPath = savePath + ".tmp";
            FileCacheHeader header;

            //need to save in encrypted mode
            if (request.NeedEncryption)
            {
                // Encryption needs the whole plaintext, so the stream is copied into memory,
                // encrypted with the request's Iv and written in one piece.
                using (var memoryStream = new MemoryStream())
                {
                    // copy from input stream to temporary memory stream, this is intended to be temporary solution
                    // in long term we should pass in the whole service to the file cache manager instead of just the stream pointer, this way we can handle errors
                    // and other states better, however, currently how the service handles stream is complex, and we don't want to integrate 
                    streamAction(memoryStream);

                    var bytes = _securityUtil.EncryptBytes(memoryStream.ToArray(), request.Iv);
                    localFileStore.WriteFile(tempPath, stream => stream.Write(bytes, 0, bytes.GetLength(0)));
                }
            }
            else
            {
                localFileStore.WriteFile(tempPath, streamAction);
            }

            // Writing to .tmp first and then moving means savePath only appears once the write has
            // finished.
            localFileStore.TryMove(tempPath, savePath, true);

            if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                Mvx.IoCProvider.Resolve<INLogUtil>().Trace(string.Empty + "Store File at " + savePath + " : " + request);

            //update header
            header = new FileCacheHeader()
            {
                Id = newGuid.GetHashCode(),
                EntryId = request.EntryId,
                PageId = request.PageId,
                Type = request.Type,
                Parameter = request.Parameter,
                WhenDownloadedUtc = DateTime.UtcNow,
                WhenLastAccessedUtc = DateTime.UtcNow,
                LocalPath = savePath,
                IsEncrypted = request.NeedEncryption,

                IsSavedOnExternalDrive = external
            };

            // An existing key keeps its original FileCacheRequest object and only its header is
            // replaced; the previous header's folder is not deleted here.
            RunSyncWithLock(() =>
            {
                if (_fileHeaders.ContainsKey(request))
                    _fileHeaders[request] = header;
                else
                    _fileHeaders.Add(request, header);
            });

            _repo.SaveEntity(header);

            return new Result { Path = savePath, IsExternal = external };
        }


        private async Task<Result> DoStoreFileWithStreamAsync(FileCacheRequest request, Action<Stream> streamAction, string filename = "")
        {
            return await Task.Run(() =>
            {
                return DoStoreFileWithStream(request, streamAction, filename);
            });
        }

        /// <summary>
        /// Same naming and header steps as the stream variant, but file names are cleaned with
        /// RemoveIllegalFileNameChar, and a repository save failure is swallowed, so the in-memory
        /// header remains.
        /// </summary>
        private Result DoStoreFileWithContent(FileCacheRequest request, byte[] content, string filename = "", string tempFilePath = "")
        {

            ISecureFileStore localFileStore = _localFileStore;

            var external = false;



            //for offline edoc, we prefer to store on the local machine, instead of the removable device 08/2019
            if (request.Type == FileCacheType.OfflineEdoc)
            {
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UseDeviceExternalStorage.GetValueOrDefault())
                {
                    localFileStore = Mvx.IoCProvider.Resolve<IDeviceExternalFileStore>();
                    external = true;
                }
            }


            Guid newGuid = Guid.NewGuid();
            var guidFolderName = "";
            var guidFolderPath = "";
            var includedGuidFolderAlready = false;
            while (!includedGuidFolderAlready)
            {
                guidFolderName = newGuid.ToString("N");
                guidFolderPath = localFileStore.PathCombine(_cacheFolder, guidFolderName);
                if (!localFileStore.FolderExists(guidFolderPath))
                    includedGuidFolderAlready = true;
                else
                    newGuid = Guid.NewGuid();
            }


            localFileStore.EnsureFolderExists(guidFolderPath);

            bool filenameIsExtension = filename != null && filename.StartsWith(".");

            string saveAsFileName = !filenameIsExtension ? filename : "";

            //strange as it is, sometimes the receiving filename can be empty, in that case we use the entry name instead
            if (string.IsNullOrEmpty(saveAsFileName) && request.EntryId > 0)
            {
                saveAsFileName = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(request.EntryId, null/*no failure*/).Entity.Name;
            }

            //we still can't find a valid name, use guid + extension as the name instead
            if (string.IsNullOrEmpty(saveAsFileName))
            {
                saveAsFileName = guidFolderName;
                if (filenameIsExtension)
                    saveAsFileName += filename;
            }

            saveAsFileName = saveAsFileName.RemoveIllegalFileNameChar();

            string savePath = localFileStore.PathCombine(guidFolderPath, saveAsFileName);
            //prevent same folder different file extension.
            if (request.Type == FileCacheType.Edoc &&
                !string.IsNullOrEmpty(request.Extension) &&
                !string.Equals(_stringUtil.GetExtension(savePath), request.Extension.TrimStart('.'), StringComparison.OrdinalIgnoreCase))
            {
                savePath = savePath + "." + request.Extension.TrimStart('.');
            }


            // When the download was already spooled to tempFilePath, that file is moved as-is and
            // content is not written; encryption is applied only on the branch that writes content
            // itself.
            if (string.IsNullOrEmpty(tempFilePath))
            {
                tempFilePath = savePath + ".tmp";

                if (request.NeedEncryption) //need to save in encrypted mode
                {
                    localFileStore.TryWriteEncryptedFile(tempFilePath, content, request.Iv);
                }
                else
                {
                    localFileStore.WriteFile(tempFilePath, stream => stream.Write(content, 0, content.GetLength(0)));
                }
            }
            localFileStore.TryMove(tempFilePath, savePath, true);

            if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                Mvx.IoCProvider.Resolve<INLogUtil>().Trace(string.Empty + "Store File at " + savePath + " : " + request);

            //update header
            var header = new FileCacheHeader()
            {
                Id = newGuid.GetHashCode(),
                EntryId = request.EntryId,
                PageId = request.PageId,
                Type = request.Type,
                Parameter = request.Parameter,
                WhenDownloadedUtc = DateTime.UtcNow,
                WhenLastAccessedUtc = DateTime.UtcNow,
                LocalPath = savePath,
                IsEncrypted = request.NeedEncryption,

                IsSavedOnExternalDrive = external
            };

            RunSyncWithLock(() =>
            {
                if (_fileHeaders.ContainsKey(request))
                    _fileHeaders[request] = header;
                else
                    _fileHeaders.Add(request, header);
            });

            try
            {
                _repo.SaveEntity(header);
            }
            catch (Exception)
            {

            }

            return new Result { Path = savePath, IsExternal = external };
        }

        #endregion

        /// <summary>
        /// Cancels the tracked operation and the HTTP request, then sends waiters an error with a
        /// null Error before making sure the waiting entry is gone.
        /// </summary>
        private void DoCancelRequest(FileCacheRequest request)
        {
            lock (_operationCache)
            {
                if (_operationCache.ContainsKey(request))
                    _operationCache[request].Cancel(true);
            }
            if (_downloadingRequests.ContainsKey(request))
            {
                if (request.HttpRequest != null)
                {
                    request.HttpRequest.Cancel();
                    request.HttpRequest = null;
                }

                this.OnDownloadError(request, null);
                _downloadingRequests.Remove(request);
            }
        }

        private void DoCancelRequestWithPredicate(Func<FileCacheRequest, bool> predicate)
        {
            // The keys are copied to a list because DoCancelRequest removes entries from
            // _downloadingRequests while this loop runs.
            foreach (var request in _downloadingRequests.Keys.Where(predicate).ToList())
            {
                DoCancelRequest(request);
            }
        }

        #endregion

        #region -----Helpers-----

        /// <summary>
        /// Rejects empty paths and any segment that is ".." after trimming, splitting on both slash
        /// styles. For example "/img/a.png" passes and "/img/../../x" fails. Callers append the
        /// path straight to the GUID folder, so it is expected to begin with a separator.
        /// </summary>
        private static bool StaysWithinFolder(string relativePath)
        {
            if (string.IsNullOrEmpty(relativePath))
                return false;

            return !relativePath.Split('/', '\\').Any(segment => segment.Trim() == "..");
        }

        /// <summary>
        /// Deletes each non-blank path from one store and, when asked, its whole parent folder. For
        /// example "_Caches/abc/f.pdf" also removes "_Caches/abc". External deletions are skipped
        /// entirely while no external store can be resolved.
        /// </summary>
        private void DeleteFiles(IEnumerable<string> files, bool includeParentFolder, bool isExternal = false)
        {
            if (files == null)
                return;

            //if configured for external drive but it is not immediately available to resolve right now:
            if (isExternal && !Mvx.IoCProvider.CanResolve(typeof(IDeviceExternalFileStore)))
                return;

            var fileStore = isExternal ? (ISecureFileStore)Mvx.IoCProvider.Resolve<IDeviceExternalFileStore>() : this._localFileStore;

            foreach (var file in files.ToList())
            {
                if (string.IsNullOrWhiteSpace(file))
                    continue;

                if (fileStore.Exists(file))
                {
                    fileStore.DeleteFile(file);
                }

                if (includeParentFolder)
                {
                    // The parent is everything before the last "/", or before the last "\" when
                    // the path has no "/"; a path with neither has no parent removed.
                    int splitIndex = file.LastIndexOf("/");
                    if (splitIndex < 0)
                    {
                        splitIndex = file.LastIndexOf("\\");
                    }
                    if (splitIndex != -1)
                    {
                        var folder = file.Substring(0, splitIndex);
                        if (fileStore.FolderExists(folder))
                        {
                            fileStore.DeleteFolder(folder, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cache hits report the stored path and whether it lives on the external store; error is
        /// not used here.
        /// </summary>
        private void DoFilePathCallback(FileCacheHeader header, Action<Result> success, Action<Error> error)
        {
            success.Invoke(new Result { Path = header.LocalPath, IsExternal = header.IsSavedOnExternalDrive });
        }

        /// <summary>
        /// Single-file downloads fill the byte counts, and offline web-page downloads fill the file
        /// counts; the other pair stays 0.
        /// </summary>
        public struct Progress
        {
            public int TotalFiles { get; set; }
            public int DownloadedFiles { get; set; }
            public int TotalBytesInCurrentFile { get; set; }
            public int DownloadedBytesInCurrentFile { get; set; }
        }

        /// <summary>
        /// RelatedOperation is set only for offline web-page downloads; Path points at the stored
        /// file or at index.html.
        /// </summary>
        public class Result
        {
            public string Path { get; set; }

            public bool IsExternal { get; set; }

            public ConcurrentOperation RelatedOperation { get; set; }
        }

        /// <summary>
        /// One waiter on a download. The first constructor keeps request-aware delegates as given.
        /// The second wraps the per-caller delegates so the request argument is ignored and a null
        /// delegate becomes a no-op.
        /// </summary>
        private class CallbackPair
        {
            public CallbackPair(Action<FileCacheRequest, Result> success, Action<FileCacheRequest, Error> error, Action<FileCacheRequest, Progress> progress = null)
            {
                this.Error = error;
                this.Success = success;
                this.Progress = progress;
            }
            public CallbackPair(Action<Result> success, Action<Error> error,
                                Action<Progress> progress = null)
            {
                Error = (req, err) =>
                {
                    if (error != null)
                        error(err);
                };

                Success = (req, path) =>
                {
                    if (success != null)
                        success(path);
                };

                Progress = (req, prog) =>
                {
                    if (progress != null)
                        progress(prog);
                };
            }

            public Action<FileCacheRequest, Result> Success { get; private set; }
            public Action<FileCacheRequest, Error> Error { get; private set; }
            public Action<FileCacheRequest, Progress> Progress { get; private set; }
        }

        private class ImageData
        {
            public string d { get; set; }
        }
        #endregion
    }
}
