/*
 * Keeps offline copies of repository entries: per-repository in-memory dictionaries of
 * OfflineEntry records mirror the rows of an OfflineEntryRepository, and service responses
 * (document info, edoc info, image dimensions, metadata) are stored as JSON detail rows keyed by
 * the record's Id. The singleton loads every record returned by the repository when it is built,
 * but methods that work on the current repository return empty results until
 * InitForCurrentRepository or InitCacheForRepositoryId selects a dictionary. Making an entry
 * offline removes any old copy, calls the entry-info service, saves the entry record, then fetches
 * metadata, the edoc file and page text, in both callback and async forms. Removal walks up parent
 * links to choose between unmarking a root and deleting records, detail rows, cached files and
 * folder children. Changes raise OnListingRefreshed, OfflineDocumentAdded or
 * OfflineDocumentRemoved and refresh the offline root listing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.DataAccessLayer;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Document;
using Obnevio.Mobile.Core.Network.Metadata;
using MvvmCross;
using MvvmCross.Plugin.File;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.Resources;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Operation.OfflineOperation;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Offline
{
    /// <summary>
    /// Implements IOfflineManager. Two locks are in play: the outer _offlineEntryCache dictionary
    /// guards repository lookups, while _currentOfflineEntryCache (an inner dictionary of the outer
    /// one) and the two repository objects are also used as lock targets by individual methods.
    /// </summary>
    public class OfflineManager : IOfflineManager
    {
        /// <summary>
        /// Backing field for the lazily created shared instance; the constructor is also public, so
        /// other instances can exist and each one loads the store and subscribes to logout on its
        /// own.
        /// </summary>
        private static OfflineManager _instance;

        public bool Authenticated { get; set; }

        /// <summary>
        /// Creates the instance on first access, which runs the constructor's database load and
        /// logout subscription at that moment.
        /// </summary>
        public static OfflineManager Instance
        {
            get
            {
                return _instance ?? (_instance = new OfflineManager());
            }
        }

        #region Offline Folder

        /// <summary>
        /// Raised by FireRefreshed after offline records are added, changed or removed.
        /// </summary>
        public event EventHandler OnListingRefreshed;

        /// <summary>
        /// Raises OnListingRefreshed for local subscribers, then asks the entry listing manager to
        /// reload the offline root listing; that second step runs even when nobody has subscribed
        /// to the event.
        /// </summary>
        protected void FireRefreshed()
        {
            if (OnListingRefreshed != null)
            {
                OnListingRefreshed.Invoke(this, EventArgs.Empty);
            }

            Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(OfflineListing.GetListingID(0), null); //refresh offline root
            
        }

        /// <summary>
        /// Return GUID if it has; otherwise return the Repository Name
        /// </summary>
        protected string CurrentRepositoryId
        {
            // Resolved from the user settings on every access, so the key follows the signed-in
            // repository; this value is the key used for both the database rows and the in-memory
            // caches of the current repository.
            get
            {
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoGUID ?? Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName;
            }
        }

        /// <summary>
        /// Return GUID if it has; otherwise return the User Name
        /// </summary>
        protected string CurrentUserId
        {
            // Read from the user settings on every access, like CurrentRepositoryId.
            get
            {
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().UserSID ?? Mvx.IoCProvider.Resolve<IUserSettingsManager>().Username;
            }
        }

        /// <summary>
        /// Persistent store of OfflineEntry rows; also used as a lock object whenever a row is
        /// read, changed and saved as one step.
        /// </summary>
        private readonly OfflineEntryRepository _offlineEntryRepository = new OfflineEntryRepository();
        /// <summary>
        /// Persistent store of detail rows, each tied to an OfflineEntry row Id plus a key string;
        /// used as the lock object for detail reads and writes.
        /// </summary>
        private readonly OfflineEntryDetailRepository _offlineDetailRepository = new OfflineEntryDetailRepository();
        /// <summary>
        /// Points at the inner dictionary of _offlineEntryCache for the current repository, so
        /// changes through either reference are the same change. It is null until an Init method
        /// runs and is set back to null on logout, and current-repository methods check for that.
        /// </summary>
        private Dictionary<int, OfflineEntry> _currentOfflineEntryCache = null;
        /// <summary>
        /// Outer cache: repository id to (entry id to record). Filled from the database in the
        /// constructor and by InitCacheForRepositoryId; RemoveAllOfflineDocuments empties the inner
        /// dictionaries but keeps their keys.
        /// </summary>
        private readonly Dictionary<string, Dictionary<int, OfflineEntry>> _offlineEntryCache = new Dictionary<string, Dictionary<int, OfflineEntry>>();
      

        /// <summary>
        /// Subscribes to logout with a strong reference, so the messenger keeps the handler alive
        /// even though the returned subscription token is not stored.
        /// </summary>
        public OfflineManager()
        {
            var messageHub = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            messageHub.Subscribe<LogoutMessage>(HandleLogout, MvxReference.Strong);
            // The whole load and checksum pass runs under the outer cache lock, so no other thread
            // can read a partly built cache from this instance.
            lock (_offlineEntryCache)
            {
                // Groups each stored row under its RepositoryId, creating the inner dictionary on
                // the first row seen for that repository.
                foreach (var entity in _offlineEntryRepository.GetEntities())
                {
                    if (!_offlineEntryCache.ContainsKey(entity.RepositoryId))
                    {
                        _offlineEntryCache.Add(entity.RepositoryId, new Dictionary<int, OfflineEntry>());
                    }
                    // EntryInfo holds the entry as JSON; deserializing it here gives each cached
                    // record a live Entity that the listing and sort methods read.
                    entity.Entity = JsonConvert.DeserializeObject<EntryEntity>(entity.EntryInfo);
                    // Indexed assignment rather than Add, so two rows with the same repository and
                    // entry id leave only the later one in the cache.
                    _offlineEntryCache[entity.RepositoryId][entity.EntryId] = entity;
                }
                // Runs only after every row is cached, because it walks the complete cache to fill
                // in missing file paths and checksums.
                HandleFileWithoutCheckSum();
            }
        }

        /// <summary>
        /// Must run after sign-in (or after a repository switch) before GetEntries,
        /// GetSubEntries(int), IsEntryOffline(int) and the save methods do any work.
        /// </summary>
        public void InitForCurrentRepository()
        {
            InitCacheForRepositoryId(CurrentRepositoryId);
        }

        /// <summary>
        /// Creates an empty dictionary for an unseen repository so the current pointer is never
        /// left on a missing key; a repository with no offline entries still gets a key, which
        /// SyncOfflineDocument later tests for.
        /// </summary>
        public void InitCacheForRepositoryId(string repositoryId)
        {
            lock (_offlineEntryCache)
            {
                if (!_offlineEntryCache.ContainsKey(repositoryId))
                {
                    _offlineEntryCache.Add(repositoryId, new Dictionary<int, OfflineEntry>());
                }
                _currentOfflineEntryCache = _offlineEntryCache[repositoryId];
            }
        }

        /// <summary>
        /// A blank or whitespace repoId falls back to the current-repository lookup; otherwise a
        /// missing repository or entry gives null. The returned Entry is built through
        /// IEntryManager from the cached record and has UpdateImages applied.
        /// </summary>
        public Entry GetEntry(string repoId, int entryId)
        {
            if (string.IsNullOrWhiteSpace(repoId))
            {
                return GetEntry(entryId);
            }
            lock (_offlineEntryCache)
            {
                if (!_offlineEntryCache.ContainsKey(repoId))
                {
                    return null;
                }
                if (!_offlineEntryCache[repoId].ContainsKey(entryId))
                {
                    return null;
                }
                OfflineEntry entity = _offlineEntryCache[repoId][entryId];
                var entry = Mvx.IoCProvider.Resolve<IEntryManager>().GetOfflineEntry(repoId, entity.EntryId, entity.Entity);
                entry.UpdateImages();
                return entry;
            }
        }

        /// <summary>
        /// Looks only in the current repository's dictionary; returns null when no repository has
        /// been selected or the id is not cached.
        /// </summary>
        public Entry GetEntry(int entryId)
        {
            if (_currentOfflineEntryCache == null)
            {
                return null;
            }
            lock (_currentOfflineEntryCache)
            {
                if (_currentOfflineEntryCache.ContainsKey(entryId))
                {
                    OfflineEntry entity = _currentOfflineEntryCache[entryId];
                    var entry = Mvx.IoCProvider.Resolve<IEntryManager>().GetOfflineEntry(CurrentRepositoryId, entity.EntryId, entity.Entity);
                    entry.UpdateImages();
                    return entry;
                }
                return null;
            }
        }

        /// <summary>
        /// Builds the offline root listing: records with NotRoot false whose parent is not itself
        /// cached offline. Results are ordered by Type in descending enum order, then by entry
        /// name, and turned into Entry objects.
        /// </summary>
        public List<Entry> GetEntries()
        {
            if (_currentOfflineEntryCache == null)
            {
                return new List<Entry>();
            }
            lock (_currentOfflineEntryCache)
            {
                // A record explicitly marked as a root is still hidden here when its parent folder
                // is offline, so it is shown only once, inside that folder.
                return _currentOfflineEntryCache.Values.Where((OfflineEntry entity) => {
                    return entity.NotRoot == false && !HasOfflineParentFolder(entity);
                })
                .OrderByDescending(entity => entity.Type)
                .ThenBy(entity => entity.Entity.Name)
                .Select(entity =>
                {
                    var entry = Mvx.IoCProvider.Resolve<IEntryManager>().GetOfflineEntry(CurrentRepositoryId, entity.EntryId, entity.Entity);
                    entry.UpdateImages();
                    return entry;
                })
                .ToList();
            }
        }

        /// <summary>
        /// Returns every cached child whose stored ParentEntryId matches, whatever its NotRoot
        /// flag, in the same Type-then-name order as GetEntries.
        /// </summary>
        public List<Entry> GetSubEntries(int parentId)
        {
            if (_currentOfflineEntryCache == null)
            {
                return new List<Entry>();
            }
            lock (_currentOfflineEntryCache)
            {
                return _currentOfflineEntryCache.Values.Where((OfflineEntry entity) => {
                    return entity.ParentEntryId == parentId;
                })
                .OrderByDescending(entity => entity.Type)
                .ThenBy(entity => entity.Entity.Name)
                .Select(entity =>
                {
                    var entry = Mvx.IoCProvider.Resolve<IEntryManager>().GetOfflineEntry(CurrentRepositoryId, entity.EntryId, entity.Entity);
                    entry.UpdateImages();
                    return entry;
                })
                .ToList();
            }
        }

        /// <summary>
        /// Same filter and order as GetSubEntries(int) but for a named repository; an unknown
        /// repository yields an empty list instead of null.
        /// </summary>
        public List<Entry> GetSubEntries(string repository, int parentId)
        {
            if (_offlineEntryCache == null || !_offlineEntryCache.ContainsKey(repository))
            {
                return new List<Entry>();
            }
            lock (_offlineEntryCache)
            {
                // The Entry objects are built with CurrentRepositoryId as their repository id, not
                // with the repository passed in.
                return _offlineEntryCache[repository].Values.Where((OfflineEntry entity) => {
                    return entity.ParentEntryId == parentId;
                })
                .OrderByDescending(entity => entity.Type)
                .ThenBy(entity => entity.Entity.Name)
                .Select(entity =>
                {
                    var entry = Mvx.IoCProvider.Resolve<IEntryManager>().GetOfflineEntry(CurrentRepositoryId, entity.EntryId, entity.Entity);
                    entry.UpdateImages();
                    return entry;
                })
                .ToList();
            }
        }

        /// <summary>
        /// Builds the root listing of every repository at once, keyed by repository id;
        /// repositories with no cached records are left out of the result.
        /// </summary>
        public Dictionary<string, List<Entry>> GetAllEntries()
        {
            lock (_offlineEntryCache)
            {
                var entriesDictionary = new Dictionary<string, List<Entry>>();
                foreach (var kvp in _offlineEntryCache)
                {
                    if (kvp.Value.Count == 0)
                    {
                        continue;
                    }
                    // Same root rule as GetEntries, but each Entry is built with the record's own
                    // RepositoryId.
                    entriesDictionary[kvp.Key] = kvp.Value.Values.Where((OfflineEntry entity) => {
                        return entity.NotRoot == false && !HasOfflineParentFolder(entity);
                    })
                    .OrderByDescending(entity => entity.Type)
                    .ThenBy(entity => entity.Entity.Name)
                    .Select(entity =>
                    {
                        var entry = Mvx.IoCProvider.Resolve<IEntryManager>().GetOfflineEntry(entity.RepositoryId, entity.EntryId, entity.Entity);
                        entry.UpdateImages();
                        return entry;
                    })
                    .ToList();
                }
                return entriesDictionary;
            }
        }
        /// <summary>
        /// Gives the raw records per non-empty repository; the lists are new, but the OfflineEntry
        /// objects in them are the cached instances.
        /// </summary>
        public Dictionary<string, List<OfflineEntry>> GetAllOfflineEntries()
        {
            lock (_offlineEntryCache)
            {
                var entriesDictionary = new Dictionary<string, List<OfflineEntry>>();
                foreach (var kvp in _offlineEntryCache)
                {
                    if (kvp.Value.Count == 0)
                    {
                        continue;
                    }
                    entriesDictionary[kvp.Key] = kvp.Value.Values.ToList();
                }
                return entriesDictionary;
            }
        }

        /// <summary>
        /// Uses the repository and parent ids from the deserialized Entity, not the record's
        /// ParentEntryId column.
        /// </summary>
        private bool HasOfflineParentFolder(OfflineEntry entry)
        {
            return GetOfflineEntry(entry.Entity.RepositoryID, entry.Entity.ParentID) != null;
        }

        /// <summary>
        /// Looks up the record by the repository and entry ids held in the entry's Entity.
        /// </summary>
        public OfflineEntry GetOfflineEntry(Entry entry)
        {
            return GetOfflineEntry(entry.Entity.RepositoryID, entry.Entity.EntryID);
        }

        /// <summary>
        /// Returns the cached record itself, so changes to it alter the cache; null when either key
        /// is missing.
        /// </summary>
        public OfflineEntry GetOfflineEntry(string repositoryId, int entryId)
        {
            lock (_offlineEntryCache)
            {
                if (_offlineEntryCache.ContainsKey(repositoryId))
                {
                    if (_offlineEntryCache[repositoryId].ContainsKey(entryId))
                    {
                        return _offlineEntryCache[repositoryId][entryId];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the live inner dictionary rather than a copy. An unknown repository gets a new
        /// empty dictionary that is not added to the cache.
        /// </summary>
        public Dictionary<int, OfflineEntry> GetOfflineEntry(string repositoryId)
        {
            lock (_offlineEntryCache)
            {
                if (_offlineEntryCache.ContainsKey(repositoryId))
                {
                    return _offlineEntryCache[repositoryId];
                }
            }
            return new Dictionary<int, OfflineEntry>();
        }

        /// <summary>
        /// Return <c>true</c> if the entry is cached in the current repository
        /// </summary>
        /// <param name="id">The entry id</param>
        /// <returns>Return <c>true</c> if the entry is cached in the current repository</returns>
        public bool IsEntryOffline(int id)
        {
            // A null current cache counts as not offline.
            return _currentOfflineEntryCache != null && _currentOfflineEntryCache.ContainsKey(id);
        }

        /// <summary>
        /// Returns <c>true</c> if the entry with same id and in the same repository
        /// </summary>
        /// <param name="repositoryId">The id of specified repository</param>
        /// <param name="id">The target entry id</param>
        /// <returns>Returns <c>true</c> if the entry with same id and in the same repository</returns>
        public bool IsEntryOffline(string repositoryId, int id)
        {
            // For the current repository the in-memory dictionary answers; any other repository is
            // checked by scanning every stored row in the database.
            if (repositoryId == CurrentRepositoryId && _currentOfflineEntryCache != null) {
                return IsEntryOffline(id);
            }
            return _offlineEntryRepository.GetEntities().Any((OfflineEntry entity) => {
                return entity.RepositoryId == repositoryId && entity.EntryId == id;
            });
        }
        /// <summary>
        /// Find First Root Entry wich entry.NotRoot == false
        /// </summary>
        /// <returns>entry's first root entry; null if any entry not in offline or there is no root entry</returns>
        /// <param name="includeSelf">As the default behavior will start at the parent entry</param>
        private OfflineEntry FindFirstRootOfflineEntry(string repositoryId, int entryId,bool includeSelf = false)
        {
            // Walks up ParentEntryId links from the entry. Example: C's parent is B (NotRoot true)
            // and B's parent is A (NotRoot false); starting at C the loop passes B and stops on A,
            // which is returned.
            var current = GetOfflineEntry(repositoryId, entryId);
            if (current == null)
            {
                return null;
            }
            // With includeSelf, an entry that is itself a root ends the search at once; without
            // it, the walk starts from the parent even when the entry is a root.
            if (includeSelf && !current.NotRoot)
            {
                return current;
            }
            // Ids already visited; if parent links form a cycle, the walk stops when it meets one
            // of them again instead of looping forever.
            List<int> iteratedList = new List<int>();
            
            do
            {
                iteratedList.Add(current.EntryId);
                current = GetOfflineEntry(repositoryId, current.ParentEntryId);
            }
            while(current != null && current.NotRoot && !iteratedList.Contains(current.EntryId)) ;

            // The loop also ends on a missing parent or a repeated id; only a record that really
            // has NotRoot false is returned, so those two cases give null.
            if (current?.NotRoot == false)
            {
                return current;
            }
            return null;
        }


        /// <summary>
        /// Remove the entry from offline
        /// </summary>
        /// <param name="entry">The entry to remove</param>
        /// <param name="fromRoot">If <c>true</c> and it is not root, the entry will be unmarked from root;
        /// If <c>true</c> and it is root, the entry will be deleted;
        /// If <c>false</c>, (entry is sub) the entry will be deleted in any case.</param>
        public void RemoveOfflineEntry(Entry entry, bool fromRoot = true, bool notify = true) {
            // Nothing happens when the entry has no offline record.
            var offlineEntry = GetOfflineEntry(entry);
            if (offlineEntry == null) {
                return;
            }
            // A root ancestor means the entry is also reachable as a child of an offline folder,
            // so it is kept as a record and at most unmarked as a root.
            if (FindFirstRootOfflineEntry(entry.Entity.RepositoryID, entry.Entity.EntryID,false) != null)// is not root
            {
                // With fromRoot false and a root ancestor, nothing changes at all; recursive
                // removal from a folder relies on this to keep children that another offline root
                // still covers.
                if (fromRoot)
                {
                    offlineEntry.NotRoot = true;
                    _offlineEntryRepository.SaveEntity(offlineEntry);
                }
            }
            else
            {
                // No offline root above the entry, so the entry and, for folders, its children are
                // deleted.
                InternalRemoveOfflineEntry(entry, notify);
            }
            
        }

        /// <summary>
        /// When the document has been removed from offline.
        /// </summary>
        public event EventHandler<Entry> OfflineDocumentRemoved;

        /// <summary>
        /// Full removal: edoc files for documents, or each child through RemoveOfflineEntry for
        /// folders, then detail rows and the record. Subscribers are told once at the end, and
        /// OfflineDocumentRemoved fires whether or not notify is set.
        /// </summary>
        private void InternalRemoveOfflineEntry(Entry entry, bool notify = true) 
        {
            if (!entry.Entity.IsFolder) {
                RemoveEdoc(entry);
            } else {
                // The child list is built before the loop, so removals made during the loop change
                // the cache but not the list being walked.
                var subEntries = GetSubEntries(entry.Entity.RepositoryID, entry.Entity.EntryID);
                // Don't use ForEach here because sub entry will revise _offlineEntryCache sometime.
                foreach (var item in subEntries) {
                    // Children are removed with fromRoot false and notify false, so a child under
                    // another offline root stays, and only this call fires the refresh.
                    RemoveOfflineEntry(item, false, false);
                }
            }
            // Detail rows are found through the record's Id, so they must be deleted before
            // DeleteEntryInfo removes the record; in the other order they could no longer be
            // found.
            DeleteAllDetailInfos(entry);
            DeleteEntryInfo(entry);

            if (notify) {
                FireRefreshed();
            }
            if (OfflineDocumentRemoved != null) {
                OfflineDocumentRemoved(this, entry);
            }
        }
        /// <summary>
        /// Removes only this folder's own record and detail rows; unlike InternalRemoveOfflineEntry
        /// it does not visit children, so re-offlining a folder keeps its children cached.
        /// </summary>
        private void InternalRemoveOfflineFolder(Entry entry, bool notify = true)
        {
            // Deletes detail rows before the record for the same Id lookup reason as in
            // InternalRemoveOfflineEntry.
            DeleteAllDetailInfos(entry);
            DeleteEntryInfo(entry);

            if (!entry.Entity.IsFolder)
            {
                RemoveEdoc(entry);
            }

            if (notify)
            {
                FireRefreshed();
            }
            if (OfflineDocumentRemoved != null)
            {
                OfflineDocumentRemoved(this, entry);
            }
        }

        /// <summary>
        /// Empties every repository's dictionary instead of removing the keys, so
        /// _currentOfflineEntryCache still points at a live, now empty, dictionary.
        /// </summary>
        public void RemoveAllOfflineDocuments()
        {
            lock (_offlineEntryCache)
            {
                foreach (var kvp in _offlineEntryCache)
                {
                    kvp.Value.Clear();
                }
                // Clears both database tables, then drops every file-cache item of type
                // OfflineEdoc, whichever repository it belongs to.
                _offlineEntryRepository.DeleteAll();
                _offlineDetailRepository.DeleteAll();
                Mvx.IoCProvider.Resolve<IFileCacheManager>().RemoveFilesWithPredicate((FileCacheRequest r) => {
                    return r.Type == FileCacheType.OfflineEdoc;
                }, true);
            }
            // Raised outside the lock, so listing refresh handlers do not run while the cache is
            // locked.
            FireRefreshed();
        }

        /// <summary>
        /// Callback form of making a folder offline. It removes any old copy without a refresh,
        /// asks the entry-info service for the folder, and in the response callback saves the
        /// folder record and then its metadata; doneAction or failAction reports the outcome.
        /// </summary>
        public void MakeFolderOffline(int folderId, Action doneAction, Action<Error> failAction, bool notRoot = false)
        {
            //get folder entry
            Entry folder = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(folderId);

            // The folder Entry is read from IEntryManager before any service call, so this lookup
            // uses whatever that manager already holds.
            OfflineEntry offlineEntry = GetOfflineEntry(folder);
            if (offlineEntry != null)
            {
                // The new record is a non-root only when the caller asks for it and the old record
                // was already a non-root; for example, an existing root stays a root even when
                // notRoot is passed as true.
                notRoot = notRoot && offlineEntry.NotRoot;
                // The old record is deleted here, so the flag computed just above is the only way
                // its root state carries over to the new record.
                InternalRemoveOfflineFolder(folder, false);
            }
            var ws = new GetEntryInfoWS() {
                RequestData = new GetEntryInfoRequest() {
                    entryIds = new List<int> { folderId}
                },
                ShouldShowAlert = false
            };

            // Runs when the entry-info call returns; a service error goes to failAction and
            // nothing is saved.
            ws.AddResponseCallback((response) => {
                if (response.HasError)
                {
                    if (failAction != null)
                    {
                        failAction(response.Error);
                    }
                    return;
                }
                // The entity is read again from IEntryManager after the service call instead of
                // from the folder read earlier.
                EntryEntity entity = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(folderId).Entity;
                // A non-folder, or a shortcut whose target is another entry, ends with doneAction
                // and no record, so the call counts as success with nothing saved.
                if (!entity.IsFolder || (entity.IsShortcut && entity.ShortcutTgtID != folderId))
                {
                    if (doneAction != null)
                    {
                        doneAction();
                    }
                    return;
                }
                // Works on a clone so the offline flags and copy date set next do not change the
                // entity held by IEntryManager.
                var folderEntryEntity = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(folderId).Entity.Clone();
                folderEntryEntity.IsOffline = true;
                folderEntryEntity.IsCheckedOut = false;
                folderEntryEntity.OfflineCopiedDate = DateTime.UtcNow;

                // save entry info
                SaveEntryInfo(
                    folderId,
                    folderEntryEntity,
                    notRoot,
                    refresh: true
                );

                // get entry metadata
                MakeEntryMetadataOffline(
                    folderEntryEntity,
                    () => {
                        if (doneAction != null)
                        {
                            doneAction();
                        }
                    },
                    error => {
                        if (failAction != null)
                        {
                            failAction(error);
                        }
                    }
                );
            });

            ws.Send();

            // Sends a "MadeOffline" analytics event right after the request is sent, before its
            // result is known, and only for cloud connections with segment tracking on for the
            // local repository.
            if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud && Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SegmentEnabled)
            {
                IDictionary<string, object> properties = new Dictionary<string, object>();
                properties.Add("accountId", Mvx.IoCProvider.Resolve<ISegmentService>().GroupId);
                properties.Add("UserId", Mvx.IoCProvider.Resolve<ISegmentService>().UserId);
                properties.Add("Type", "Folder");
                Mvx.IoCProvider.Resolve<ISegmentUtil>().Track(Mvx.IoCProvider.Resolve<ISegmentService>().UserId, "MadeOffline", properties, Mvx.IoCProvider.Resolve<ISegmentService>().AccessKey);
            }
        }

        /// <summary>
        /// Async form of MakeFolderOffline. It returns the existing record when OnlineEdocChanged
        /// reports no change, otherwise rebuilds the record and metadata; the tuple carries either
        /// the saved record or the service error.
        /// </summary>
        public async Task<Tuple<OfflineEntry, Error>> MakeFolderOfflineAsync(int folderId, bool notRoot = false)
        {
            // check if entity already offline and not out-dated
            if (!OnlineEdocChanged(folderId))
            {
                // The record is looked up in the current repository, so the short path returns
                // null inside the tuple when nothing is cached there.
                return new Tuple<OfflineEntry, Error>(GetOfflineEntry(CurrentRepositoryId, folderId), null);
            }

            //get folder entry
            Entry folder = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(folderId);

            // remove existing entry
            OfflineEntry offlineEntry = GetOfflineEntry(folder);
            if (offlineEntry != null)
            {
                // Same root-preserving rule as the callback form: true only when both the request
                // and the old record say non-root.
                notRoot = notRoot && offlineEntry.NotRoot;
                InternalRemoveOfflineFolder(folder, false);
            }
            var ws = new GetEntryInfoWS()
            {
                RequestData = new GetEntryInfoRequest()
                {
                    entryIds = new List<int> { folderId }
                },
                ShouldShowAlert = false
            };

            // A true result from SendAsync is handled as failure: the call stops and returns
            // ws.Error with no record saved.
            if (await ws.SendAsync())
            {
                return new Tuple<OfflineEntry, Error>(null, ws.Error);
            }


            EntryEntity entity = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(folderId).Entity;
            // Same folder and shortcut test as the callback form; here the method returns null
            // instead of a tuple.
            if (!entity.IsFolder || (entity.IsShortcut && entity.ShortcutTgtID != folderId))
            {
                return null;
            }
            // Cloned, as in the callback form, so offline flags are not written into the entity
            // held by IEntryManager.
            var folderEntryEntity = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(folderId).Entity.Clone();
            folderEntryEntity.IsOffline = true;
            folderEntryEntity.IsCheckedOut = false;
            folderEntryEntity.OfflineCopiedDate = DateTime.UtcNow;

            // save entry info
            OfflineEntry offlineEntity = SaveEntryInfo(
                folderId,
                folderEntryEntity,
                notRoot,
                refresh: true
            );

            // get entry metadata
            await MakeEntryMetadataOfflineAsync(folderEntryEntity);
            // Raised after the metadata step, with the record read back from the cache so
            // listeners see the saved version.
            OfflineDocumentAdded?.Invoke(this, GetOfflineEntry(folderEntryEntity.RepositoryID, folderEntryEntity.EntryID));

            return new Tuple<OfflineEntry, Error>(offlineEntity, null);
        }

        /// <summary>
        /// True when there is no offline record for the id in the current repository, or when the
        /// online entry's ETag or name differs from the saved one. Example: same ETag, name changed
        /// from "a.pdf" to "b.pdf" gives true; same ETag and same name gives false.
        /// </summary>
        public bool OnlineEdocChanged(int docId)
        {
            var offlineEntity = GetOfflineEntry(CurrentRepositoryId, docId);
            var onlineEntry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(docId);

            // 1. Offline entity does not exist
            if (offlineEntity == null)
            {
                return true;
            }

            // 2. Neither ETag nor name is changed
            if (onlineEntry.Entity.ETag == offlineEntity.ETag && onlineEntry.Entity.Name == offlineEntity.Entity.Name)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True only when all four hold: a record exists, the online entry has text, the saved page
        /// text is null or empty, and the server meets the 1031 version check. Because an empty
        /// saved text counts as missing, a failed download stored as empty text is tried again on a
        /// later call.
        /// </summary>
        private bool ShouldGetAllPagesText(int docId)
        {
            var offlineEntity = GetOfflineEntry(CurrentRepositoryId, docId);
            var onlineEntry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(docId);

            // check if text has changed
            if (offlineEntity != null
              && onlineEntry.Entity.HasText
              && string.IsNullOrEmpty(offlineEntity.AllPagesText)
              && Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1031AndUp)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Callback form of making a document offline. An unchanged document only gets its page
        /// text topped up; otherwise the old copy is removed, entry info and document info are
        /// fetched, the record and document info are saved, and queued steps fetch metadata and the
        /// file before page text and the final doneAction.
        /// </summary>
        public void MakeDocumentOffline(
            int docId, Action doneAction, Action<Error> failAction, Action<double> progressAction = null, bool notRoot = false)
        {
            // Turns the file cache's byte counts into a fraction for the caller: 250 of 1000 bytes
            // gives 0.25. Both operands are doubles, so a zero total gives NaN or infinity rather
            // than an exception.
            Action<FileCacheManager.Progress> localProgressAction = progress => {
                double percentageDone = (double)progress.DownloadedBytesInCurrentFile / ((double)progress.TotalBytesInCurrentFile);
                progressAction?.Invoke(percentageDone);
            };

          

            // check if entity already offline and not out-dated
            if (!OnlineEdocChanged(docId))
            {
                // Only needing to update, don't remove it now and download it again later
                if (ShouldGetAllPagesText(docId))
                {
                    // The record stays as it is; only the page text is fetched and saved in the
                    // background, and doneAction below does not wait for it.
                    DownloadAllPagesText(docId, (text) => {
                        SaveAllPagesText(CurrentRepositoryId, docId, text);
                    });
                }

                doneAction?.Invoke();
                return;
            }

            //get folder entry
            var folder = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(docId);

            // remove existing entry
            OfflineEntry offlineEntry = GetOfflineEntry(folder);
            if (offlineEntry != null)
            {
                // Keeps an existing root as a root, as in MakeFolderOffline.
                notRoot = notRoot && offlineEntry.NotRoot;
                // Unlike the folder path, this uses the full removal, which also deletes the
                // cached edoc file and fires a refresh and OfflineDocumentRemoved.
                InternalRemoveOfflineEntry(folder);
            }

            var ws = new GetEntryInfoWS() {
                RequestData = new GetEntryInfoRequest() {
                    entryIds = new List<int> { docId }
                },
                ShouldShowAlert = false
            };

            // Runs when the entry-info call returns; errors go to failAction and nothing is saved.
            ws.AddResponseCallback((response) => {
                if (response.HasError)
                {
                    if (failAction != null)
                    {
                        failAction(response.Error);
                    }
                    return;
                }
                EntryEntity entity = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(docId).Entity;
                // A shortcut to another entry is resolved by starting over on the target id with
                // the same callbacks; no record is made for the shortcut itself.
                if (entity.IsShortcut && entity.ShortcutTgtID != docId) {
                    MakeDocumentOffline(entity.ShortcutTgtID, doneAction, failAction, progressAction);
                    return;
                }
                // An entry with no extension, no image and no text has nothing to download, so it
                // finishes as a success without saving a record.
                if (string.IsNullOrWhiteSpace(entity.Extension) && !entity.HasImage && !entity.HasText)
                {
                    if (doneAction != null)
                    {
                        doneAction();
                    }
                    return;
                }

                // Second service call: document info, which is saved as a detail row and supplies
                // the page count used for the PDF export below.
                var docWs = new GetDocumentInfoWS()
                {
                    RequestData = new GetDocumentInfoRequest() {
                        docID = docId
                    },
                    ShouldShowAlert = false
                };

                docWs.AddResponseCallback((docResponse) => {
                    // The error check reads docWs.HasError, while the error passed on comes from
                    // docResponse.
                    if (docWs.HasError)
                    {
                        if (failAction != null)
                        {
                            failAction(docResponse.Error);
                        }
                        return;
                    }

                    // Clone of the entity after both calls; HasLFImageEdoc starts false and is set
                    // only when the PDF export path is chosen below.
                    var entryEntity = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(docId).Entity.Clone();
                    entryEntity.IsOffline = true;
                    entryEntity.IsCheckedOut = false;
                    entryEntity.HasLFImageEdoc = false;
                    entryEntity.OfflineCopiedDate = DateTime.UtcNow;

                    // Use this inner call back to perform the callback operation on the inner function
                    // For example, downloading text or index file
                    var innerDoneActionQueue = new SucceedFailAsyncActionQueue(
                      () => {
                          // Runs after every queued step has succeeded; it downloads page text or
                          // raises OfflineDocumentAdded, then reports success to the caller.
                          this.DownloadTextAndIndexFile(entryEntity);
                          doneAction?.Invoke();
                      },
                      failAction);

                    // Save Metadata; This is what gives the document an offline copy
                    innerDoneActionQueue.Enqueue((stepDone, stepFail) => MakeEntryMetadataOffline(entryEntity, stepDone, stepFail));

                    // downloads the edoc path
                    if (entryEntity.HasEdoc)
                    {
                        // A document with an electronic file downloads it through the edoc-info
                        // call and then the file cache.
                        innerDoneActionQueue.Enqueue((stepDone, stepFail) =>
                            MakeEdocOffline(entryEntity, stepDone, stepFail, localProgressAction));
                    }
                    // downloads the LF Image path
                    else if (entryEntity.HasImage || entryEntity.HasText)
                    {
                        // Image or text pages are saved as a PDF file only when the add-on setting
                        // allows it; otherwise only metadata is fetched for such a document.
                        if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonCanExportLfImagesAsPdf)
                        {
                            // These flags are set before SaveEntryInfo below, so the stored entity
                            // records that its offline file is a PDF export.
                            entryEntity.HasLFImageEdoc = true;
                            entryEntity.LFImageEdocExtension = "pdf";
                            docResponse.ResponseData.MimeType = "application/pdf";
                            // Builds the edoc info locally instead of calling the edoc-info
                            // service. The size is 90000001 for more than 500 pages and 1
                            // otherwise, so either way it passes the size-zero check in
                            // MakeEdocOffline; for example, 600 pages gives 90000001 and 12 pages
                            // gives 1.
                            innerDoneActionQueue.Enqueue((stepDone, stepFail) => MakeEdocOffline(
                              entryEntity,
                              new GetEdocInfoResponse()
                              {
                                  Name = entryEntity.Name,
                                  size = docResponse.ResponseData.NumPages > 500 ? 90000001 : 1
                              },
                              stepDone,
                              stepFail,
                              progressAction: localProgressAction,
                              printLfImages: true));
                        }
                    }

           
                    // Save entity and document information to the database
                    SaveEntryInfo(
                        docId,
                        entryEntity,
                        notRoot,
                        refresh: true
                    );

                    // Runs after SaveEntryInfo, because detail rows are attached to the record's
                    // Id and are skipped when no record exists; the MIME type set above is part of
                    // what is stored.
                    SaveDocumentInfo(docId, docResponse.ResponseData);

                    // The queued steps start only after the record is saved; the file step reads
                    // that row back and fills in its path, and both metadata and edoc info are
                    // stored as detail rows of it.
                    innerDoneActionQueue.RunNextAction();
                });

                docWs.Send();
            });

            ws.Send();

            // Same analytics event as for folders, tagged "Document", and also sent before the
            // requests finish.
            if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud && Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SegmentEnabled)
            {
                IDictionary<string, object> properties = new Dictionary<string, object>();
                properties.Add("accountId", Mvx.IoCProvider.Resolve<ISegmentService>().GroupId);
                properties.Add("UserId", Mvx.IoCProvider.Resolve<ISegmentService>().UserId);
                properties.Add("Type", "Document");
                Mvx.IoCProvider.Resolve<ISegmentUtil>().Track(Mvx.IoCProvider.Resolve<ISegmentService>().UserId, "MadeOffline", properties, Mvx.IoCProvider.Resolve<ISegmentService>().AccessKey);
            }
        }

        /// <summary>
        /// Ends a document download: with text available on a new enough server the page text is
        /// fetched and SaveAllPagesText raises OfflineDocumentAdded; otherwise the event is raised
        /// here directly.
        /// </summary>
        private void DownloadTextAndIndexFile(EntryEntity entryEntity)
        {
            if (entryEntity.HasText && Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1031AndUp)
            {
                this.DownloadAllPagesText(entryEntity.EntryID, (text) =>
                {
                    SaveAllPagesText(entryEntity.RepositoryID, entryEntity.EntryID, text);
                });
            }
            else
            {
                OfflineDocumentAdded?.Invoke(this, GetOfflineEntry(entryEntity.RepositoryID, entryEntity.EntryID));
            }
        }

        /// <summary>
        /// Raised when a document or folder finishes being made offline, and again by
        /// SaveAllPagesText each time page text is stored for an existing record.
        /// </summary>
        public event EventHandler<OfflineEntry> OfflineDocumentAdded;

        /// <summary>
        /// Async form of MakeDocumentOffline with the same order: entry info, document info, record
        /// and document info, metadata, file, then page text. The tuple holds the saved record, or
        /// a service error from one of the two info calls.
        /// </summary>
        public async Task<Tuple<OfflineEntry, Error>> MakeDocumentOfflineAsync(int docId, bool notRoot = false)
        {
            // check if entity already offline and not out-dated
            if (!OnlineEdocChanged(docId))
            {
                // Unchanged documents are returned as they are; unlike the callback form, missing
                // page text is not topped up here.
                return new Tuple<OfflineEntry, Error>(GetOfflineEntry(CurrentRepositoryId, docId), null);
            }

            //get folder entry
            var folder = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(docId);

            // remove existing entry
            OfflineEntry offlineEntry = GetOfflineEntry(folder);
            if (offlineEntry != null)
            {
                notRoot = notRoot && offlineEntry.NotRoot;
                // Full removal of the old copy, including its cached file and a refresh.
                InternalRemoveOfflineEntry(folder);
            }

            var ws = new GetEntryInfoWS()
            {
                RequestData = new GetEntryInfoRequest()
                {
                    entryIds = new List<int> { docId }
                },
                ShouldShowAlert = false
            };

            // A true result from SendAsync is handled as failure and returns ws.Error.
            if (await ws.SendAsync())
            {
                return new Tuple<OfflineEntry, Error>(null, ws.Error);
            }

            var entity = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(docId).Entity;
            if (entity.IsShortcut && entity.ShortcutTgtID != docId)
            {
                // A shortcut is followed to its target with notRoot false, and the target's result
                // becomes this call's result.
                return await MakeDocumentOfflineAsync(entity.ShortcutTgtID, false);
            }

            // Nothing to download: both tuple items are null, which callers see as neither a
            // record nor an error.
            if (string.IsNullOrWhiteSpace(entity.Extension) && !entity.HasImage && !entity.HasText)
            {
                return new Tuple<OfflineEntry, Error>(null, null);
            }

            var docWs = new GetDocumentInfoWS()
            {
                RequestData = new GetDocumentInfoRequest() { docID = docId },
                ShouldShowAlert = false
            };

            // Same true-means-failure handling for the document-info call.
            if (await docWs.SendAsync())
            {
                return new Tuple<OfflineEntry, Error>(null, docWs.Error);
            }

            var entryEntity = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(docId).Entity.Clone();
            entryEntity.IsOffline = true;
            entryEntity.IsCheckedOut = false;
            entryEntity.HasLFImageEdoc = false;
            entryEntity.OfflineCopiedDate = DateTime.UtcNow;

            // Decides the PDF export before the record is saved, so the stored entity and document
            // info already describe the PDF file.
            if (!entryEntity.HasEdoc)
            {
                if (entryEntity.HasImage || entryEntity.HasText)
                {
                    if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonCanExportLfImagesAsPdf)
                    {
                        entryEntity.HasLFImageEdoc = true;
                        entryEntity.LFImageEdocExtension = "pdf";
                        docWs.ResponseData.MimeType = "application/pdf";
                    }
                }
            }

            // Save entity and document information to the database
            OfflineEntry offlineEntity = SaveEntryInfo(
                docId,
                entryEntity,
                notRoot
            );

            // Saved after the record exists, as detail rows require it.
            SaveDocumentInfo(docId, docWs.ResponseData);

            // 1. Save Metadata; This is what gives the document an offline copy
            await MakeEntryMetadataOfflineAsync(entryEntity);

            // 2. download edoc file or LF image files - return when this is done
            if (entryEntity.HasEdoc)
            {
                // Electronic file: asks the edoc-info service for the real size and reasons, then
                // downloads the file.
                await MakeEdocOfflineAsync(entryEntity);
            }
            else if (entryEntity.HasLFImageEdoc)
            {
                // PDF export of image pages, using the same locally built size rule as the
                // callback form: 90000001 above 500 pages, otherwise 1.
                await MakeEdocOfflineAsync(entryEntity,
                  new GetEdocInfoResponse()
                  {
                      Name = entryEntity.Name,
                      size = docWs.ResponseData.NumPages > 500 ? 90000001 : 1
                  },
                  printLfImages: true);
            }

            // 3. Download text and index files
            if (entryEntity.HasText && Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1031AndUp)
            {
              // Download text
              await this.DownloadAllPagesTextAsync(entryEntity);
            }
            else
            {
              // make index file offline
              OfflineDocumentAdded?.Invoke(this, GetOfflineEntry(entryEntity.RepositoryID, docId));
            }

            // The returned record is the one saved before metadata and the download; the file path
            // set later is on a separate object read back from the database.
            return new Tuple<OfflineEntry, Error>(offlineEntity, null);
        }

        /// <summary>
        /// Fetches image dimensions for the document, saves them, then requests a thumbnail for
        /// each non-empty page plus all tiles of that page at four zoom scales, and calls
        /// doneAction once every request has reported back. Failed requests also count as finished,
        /// so failAction fires only when the dimension call fails.
        /// </summary>
        private void MakeLFImagesOffline(int docId, Action doneAction, Action<Error> failAction)
        {
            var imageWs = new GetImageDimensionWS()
            {
                RequestData = new GetImageDimensionRequest() { docID = docId },
                ShouldShowAlert = false
            };

            // All counters below are local to this response, so concurrent runs for different
            // documents do not share state.
            imageWs.AddResponseCallback((imageResponse) => {
                if (imageResponse.HasError)
                {
                    if (failAction != null)
                    {
                        failAction(imageResponse.Error);
                    }
                    return;
                }

                // Saved before any downloads start, so the page sizes are stored even if some
                // image requests fail.
                SaveImageDimension(docId, imageResponse.ResponseData);

                // One timestamp is shared by every tile of this run, so all of its tile requests
                // carry the same Ticks value.
                long currentTicks = DateTime.Now.Ticks;
                // Expected and finished counts are changed only under counterLock, since
                // completion callbacks may arrive on other threads.
                int expectedDownloadImageCount = 0;
                bool downloadAllFired = false;
                int imageDownloadedCounter = 0;
                object counterLock = new object();

                // Fires doneAction only when every request has been queued and the finished count
                // has caught up with the expected count.
                Action checkDoneAction = new Action(() => {
                    lock (counterLock)
                    {
                        if (downloadAllFired && imageDownloadedCounter == expectedDownloadImageCount)
                        {
                            if (doneAction != null)
                            {
                                doneAction.Invoke();
                            }
                        }
                    }
                });

                for (int pageNumber = 0; pageNumber < imageResponse.ResponseData.Count; pageNumber++)
                {
                    GetImageDimensionResponse imageDimension = imageResponse.ResponseData[pageNumber];
                    // A page with no usable size adds nothing to the expected count and is not
                    // downloaded.
                    if (imageDimension.IsEmpty)
                    {
                        continue;// NaN size page, no need to download.
                    }
                    // Thumbnail of the page at rotation 0; page numbers here are one-based, so the
                    // loop index is increased by one.
                    var thumbnail = new Thumbnail(docId, pageNumber + 1, 0, false);
                    lock (counterLock)
                    {
                        expectedDownloadImageCount++;
                    }
                    // Success and error both count as finished; preferCache lets an already cached
                    // file answer the request.
                    Mvx.IoCProvider.Resolve<IFileCacheManager>().RequestFile(thumbnail.ImageRequest, (result) =>
                    {
                        lock (counterLock)
                        {
                            imageDownloadedCounter++;
                        }
                        checkDoneAction();
                    }, (error) => {
                        lock (counterLock)
                        {
                            imageDownloadedCounter++;
                        }
                        checkDoneAction();
                    }, preferCache: true);

                    // Tile size depends on the device: 256 by 256 on a tablet and 320 by 480 on
                    // other devices.
                    float fullTileWidth = BaseApp.Device == DeviceType.Pad ? 256 : 320;
                    float fullTileHeight = BaseApp.Device == DeviceType.Pad ? 256 : 480;
                    // The scale steps 0.25, 0.5, 0.75 and 1.0 are exact in binary floating point,
                    // so the loop always makes four passes.
                    for (float scale = 0.25f; scale <= 1.0f; scale += 0.25f)
                    {
                        float imageDimensionWidth = scale * imageDimension.Width;
                        // Tile counts round up so partial tiles at the edges are included. Example
                        // on a phone for a 1600 by 2000 page: 2x2, 3x3, 4x4 and 5x5 tiles for the
                        // four scales, 54 tiles plus one thumbnail, so 55 expected for that page.
                        int verticalTileCount = (int)Math.Ceiling(scale * imageDimension.Height / fullTileHeight);
                        int horizontalTileCount = (int)Math.Ceiling(imageDimensionWidth / fullTileWidth);
                        lock (counterLock)
                        {
                            // Each scale's tiles are added to the expected count before any of
                            // them is requested, so a fast callback cannot meet a count that is
                            // still too low for this scale.
                            expectedDownloadImageCount += horizontalTileCount * verticalTileCount;
                        }

                        for (int verticalTile = 0; verticalTile < verticalTileCount; verticalTile++)
                        {
                            for (int horizontalTile = 0; horizontalTile < horizontalTileCount; horizontalTile++)
                            {
                                // Tile coordinates are tile indices at the given scale, not pixel
                                // offsets; annotations and landscape are off and rotation is 0 for
                                // offline copies.
                                var tile = new Tile()
                                {
                                    DocumentID = docId,
                                    SearchID = "",
                                    IsLandscape = false,
                                    PageNumber = pageNumber + 1,
                                    Rotation = 0,
                                    Scale = scale,
                                    ShouldShowAnnotation = false,
                                    Ticks = currentTicks,
                                    X = horizontalTile,
                                    Y = verticalTile,
                                    Width = (int)fullTileWidth,
                                    Height = (int)fullTileHeight
                                };
                                Mvx.IoCProvider.Resolve<IFileCacheManager>().RequestFile(tile.ImageRequest, (result) =>
                                {
                                    lock (counterLock)
                                    {
                                        imageDownloadedCounter++;
                                    }
                                    checkDoneAction();
                                }, (error) => {
                                    lock (counterLock)
                                    {
                                        imageDownloadedCounter++;
                                    }
                                    checkDoneAction();
                                }, preferCache: true);
                            }
                        }
                    }
                }
                // Until this flag is set, doneAction cannot fire even if the counters are equal
                // partway through queuing.
                downloadAllFired = true;
                // Final check after queuing: it fires doneAction when every callback already ran,
                // including the case where every page was empty and both counts are zero.
                checkDoneAction();
            });

            imageWs.Send();
        }

        /// <summary>
        /// Fetches the entry's metadata and stores it as the metadata detail row of the current
        /// repository's record; errors go to failAction and nothing is saved.
        /// </summary>
        private void MakeEntryMetadataOffline(EntryEntity entryEntity, Action doneAction, Action<Error> failAction)
        {
            // Requests verbose metadata with flags 19, the same request the async form sends.
            var metaWs = new GetEntryMetadataWS()
            {
                RequestData = new GetEntryMetadataRequest()
                {
                    entryID = entryEntity.EntryID,
                    flags = 19,
                    verbose = true
                }
            };

            metaWs.AddResponseCallback((metadataResponse) => {
                if (metadataResponse.HasError)
                {
                    if (failAction != null)
                    {
                        failAction(metadataResponse.Error);
                    }
                    return;
                }
                // Saved under CurrentRepositoryId, so the entry's record must already exist in the
                // current repository or the detail row is skipped.
                SaveMetadata(entryEntity.EntryID, metadataResponse.ResponseData);
                if (doneAction != null)
                {
                    doneAction();
                }
            });

            metaWs.Send();
        }

        /// <summary>
        /// Async metadata fetch; returns the service error, or null after saving the metadata
        /// detail.
        /// </summary>
        private async Task<Error> MakeEntryMetadataOfflineAsync(EntryEntity entryEntity)
        {
            var wsObj = new GetEntryMetadataWS()
            {
                RequestData = new GetEntryMetadataRequest()
                {
                    entryID = entryEntity.EntryID,
                    flags = 19,
                    verbose = true
                }
            };

            // A true result from SendAsync is handled as failure and returns the error without
            // saving.
            if (await wsObj.SendAsync())
            {
                return wsObj.Error;
            }

            SaveMetadata(entryEntity.EntryID, wsObj.ResponseData);
            return null;
        }

        /// <summary>
        /// Asks the edoc-info service for the file's size and export reasons, then passes the
        /// response to the download overload with printLfImages false.
        /// </summary>
        private void MakeEdocOffline(
            EntryEntity entryEntity,
            Action doneAction,
            Action<Error> failAction,
            Action<FileCacheManager.Progress> progressAction = null)
        {
            var edocInfoWs = new GetEdocInfoWS()
            {
                RequestData = new GetEdocInfoRequest() { entryId = entryEntity.EntryID },
                ShouldShowAlert = false
            };

            edocInfoWs.AddResponseCallback((edocResponse) => {
                if (edocResponse.HasError)
                {
                    if (failAction != null)
                    {
                        failAction(edocResponse.Error);
                    }
                    return;
                }
                // Service errors stop here; a successful response carries on to the overload that
                // saves it and downloads the file.
                MakeEdocOffline(entryEntity, edocResponse.ResponseData, doneAction, failAction, progressAction, printLfImages: false);
            });

            edocInfoWs.Send();
        }

        /// <summary>
        /// Downloads the offline file through the file cache. It saves the edoc info, builds an
        /// Edoc for the cached entry with export reasons, and on success stores the file's path and
        /// checksum on the record and in the current cache.
        /// </summary>
        private void MakeEdocOffline(
            EntryEntity entryEntity,
            GetEdocInfoResponse response,
            Action doneAction,
            Action<Error> failAction,
            Action<FileCacheManager.Progress> progressAction = null,
            bool printLfImages = false)
        {
            // A size of zero is treated as no electronic file: failAction gets MSG_NO_EDOC and
            // nothing is saved or requested.
            if (response.size == 0)
            {
                if (failAction != null)
                {
                    failAction(new Error { Message = Strings.MSG_NO_EDOC });
                }
                return;
            }

            // save GetEdocInfoResponse to db
            this.SaveEdocInfo(entryEntity.EntryID, response);
            // The Edoc is built from GetEntry, which reads the current repository's cache, so the
            // record saved earlier must already be there.
            var edoc = new BusinessLayer.Document.Edoc(GetEntry(entryEntity.EntryID), string.Empty, false, true, false);

            // The response maps reason text to an id; this flips it into id-to-text. Example:
            // {"Audit": "3"} becomes {3: "Audit"}. A value that is not an integer makes int.Parse
            // throw, and two reasons with the same id make Add throw.
            Dictionary<string, object> reasons = response.reasons;
            if (reasons != null && reasons.Count > 0)
            {
                edoc.ExportReasons = new Dictionary<int, string>(reasons.Count);
                foreach (var kvp in reasons)
                {
                    edoc.ExportReasons.Add(int.Parse(kvp.Value.ToString()), kvp.Key);
                }
            }
            // A PDF export uses the stored LFImageEdocExtension ("pdf") instead of the entry's own
            // extension.
            edoc.SetExtension(printLfImages ? entryEntity.LFImageEdocExtension : entryEntity.Extension);
            edoc.PrintLfImages = printLfImages;

            // EdocRequest is read while RWSExporting is true, so the request it returns is made
            // under that setting; the flag is reset right after.
            edoc.RWSExporting = true;
            var request = edoc.EdocRequest;
            edoc.RWSExporting = false;

            //***Issue Fix 7.3.1 - Turn this off otherwise the app will crash due to multiple dismiss attempts by multiple apps
            request.HttpRequest.ShouldShowAlert = false;

            // The success callback reloads the row under the repository lock so it saves over the
            // latest stored values, not a copy that may be out of date.
            Mvx.IoCProvider.Resolve<IFileCacheManager>().RequestFile(request, (s) => {
                OfflineEntry entity = null;
                lock (_offlineEntryRepository)
                {
                    // The row is looked up with CurrentRepositoryId, and its fields are set
                    // without a null check, so the record must exist for that repository.
                    entity = _offlineEntryRepository.GetEntity(CurrentRepositoryId, entryEntity.EntryID);
                    entity.OfflineFilePath = s.Path;
                    // The checksum is taken from the native path of the downloaded file, so later
                    // sync checks can compare file contents against it.
                    entity.OfflineFileCheckSum = Mvx.IoCProvider.Resolve<IFileSystemUtil>().GetCheckSum(Mvx.IoCProvider.Resolve<IMvxFileStore>().NativePath(entity.OfflineFilePath));
                    // Entity is rebuilt from the stored JSON so the cached object matches what was
                    // saved.
                    entity.Entity = JsonConvert.DeserializeObject<EntryEntity>(entity.EntryInfo);
                    _offlineEntryRepository.SaveEntity(entity);
                }

                // Reads the current cache once into a local, because a logout on another thread
                // can set the field to null between the check and the use.
                var currentCache = _currentOfflineEntryCache;
                if (currentCache != null)
                {
                    lock (currentCache)
                    {
                        // Replaces the cached record with the one that now has a file path, so
                        // readers of the cache see the download.
                        currentCache[entryEntity.EntryID] = entity;
                    }
                }
                if (doneAction != null)
                {
                    doneAction();
                }
            }, (e) => {
                if (failAction != null)
                {
                    failAction(e);
                }
            }, progressAction, preferCache: true);
        }

        /// <summary>
        /// Async form of the edoc-info call followed by the download; returns an Error on failure
        /// and null on success.
        /// </summary>
        private async Task<Error> MakeEdocOfflineAsync(EntryEntity entryEntity)
        {
            var edocWsObj = new GetEdocInfoWS()
            {
                RequestData = new GetEdocInfoRequest() { entryId = entryEntity.EntryID },
                ShouldShowAlert = false
            };

            // A true result from SendAsync is handled as failure and returns the error.
            if (await edocWsObj.SendAsync())
            {
                return edocWsObj.Error;
            }

            return await MakeEdocOfflineAsync(entryEntity, edocWsObj.ResponseData, printLfImages: false);
        }

        /// <summary>
        /// Async download built on a TaskCompletionSource: success and failure both complete the
        /// task with a result (null or an Error), so awaiting it does not throw for a failed
        /// download. Unlike the callback form, it maps no export reasons and reports no progress.
        /// </summary>
        private Task<Error> MakeEdocOfflineAsync(
            EntryEntity entryEntity,
            GetEdocInfoResponse response,
            bool printLfImages = false)
        {
            var taskCompleteSource = new TaskCompletionSource<Error>();
            // Size zero completes at once with MSG_NO_EDOC, as in the callback form.
            if (response.size == 0)
            {
                taskCompleteSource.SetResult(new Error { Message = Strings.MSG_NO_EDOC });
                return taskCompleteSource.Task;
            }

            // save GetEdocInfoResponse to db
            this.SaveEdocInfo(entryEntity.EntryID, response);
            // Like the callback form, the Edoc is built from the current-repository cache entry
            // saved earlier.
            var edoc = new BusinessLayer.Document.Edoc(GetEntry(entryEntity.EntryID), string.Empty, false, true, false);
            edoc.SetExtension(printLfImages ? entryEntity.LFImageEdocExtension : entryEntity.Extension);
            edoc.PrintLfImages = printLfImages;

            // Same RWSExporting toggle as in the callback form: the request is read while the flag
            // is true, then the flag is reset.
            edoc.RWSExporting = true;
            var request = edoc.EdocRequest;
            edoc.RWSExporting = false;

            //***Issue Fix 7.3.1 - Turn this off otherwise the app will crash due to multiple dismiss attempts by multiple apps
            request.HttpRequest.ShouldShowAlert = false;

            // On success the row is reloaded, given the file path and checksum, saved, and put
            // into the current cache, as in the callback form.
            Mvx.IoCProvider.Resolve<IFileCacheManager>().RequestFile(request, (s) =>
            {
                OfflineEntry entity = null;
                lock (_offlineEntryRepository)
                {
                    entity = _offlineEntryRepository.GetEntity(CurrentRepositoryId, entryEntity.EntryID);
                    entity.OfflineFilePath = s.Path;
                    entity.OfflineFileCheckSum = Mvx.IoCProvider.Resolve<IFileSystemUtil>().GetCheckSum(Mvx.IoCProvider.Resolve<IMvxFileStore>().NativePath(entity.OfflineFilePath));
                    entity.Entity = JsonConvert.DeserializeObject<EntryEntity>(entity.EntryInfo);
                    _offlineEntryRepository.SaveEntity(entity);
                }

                var currentCache = _currentOfflineEntryCache;
                if (currentCache != null)
                {
                    lock (currentCache)
                    {
                        currentCache[entryEntity.EntryID] = entity;
                    }
                }

                // Completes with null only after the row and the cache both hold the new path.
                taskCompleteSource.SetResult(null);
            }, (e) =>
            {
                // A file-cache error becomes the task's result.
                taskCompleteSource.SetResult(e);
            }, preferCache: true);

            return taskCompleteSource.Task;
        }

        /// <summary>
        /// Fetches the text of all pages and always calls doneAction; on a service error it passes
        /// an empty string.
        /// </summary>
        private void DownloadAllPagesText(int docId, Action<string> doneAction)
        {
            var textWs = new GetAllPagesTextWS()
            {
                RequestData = new GetAllPagesTextRequest()
                {
                    docID = docId
                },
                ShouldShowAlert = false
            };

            textWs.AddResponseCallback((textWsResponse) =>
            {
                // Starts empty so a failed call still hands doneAction a string; if that is saved,
                // ShouldGetAllPagesText sees empty text and asks again later.
                string text = "";
                if (!textWsResponse.HasError)
                {
                    text = textWsResponse.ResponseData;
                }
                doneAction?.Invoke(text);
            });

            textWs.Send();
        }

        /// <summary>
        /// Async page-text fetch; returns the service error without saving anything, or null after
        /// SaveAllPagesText, which also raises OfflineDocumentAdded.
        /// </summary>
        private async Task<Error> DownloadAllPagesTextAsync(EntryEntity entryEntity)
        {
            var textWsObj = new GetAllPagesTextWS()
            {
                RequestData = new GetAllPagesTextRequest()
                {
                    docID = entryEntity.EntryID
                },
                ShouldShowAlert = false
            };

            // A true result from SendAsync is handled as failure.
            if (await textWsObj.SendAsync())
            {
                return textWsObj.Error;
            }

            // Saved under the entity's own repository id rather than CurrentRepositoryId.
            this.SaveAllPagesText(entryEntity.RepositoryID, entryEntity.EntryID, textWsObj.ResponseData);
            return null;
        }

        /// <summary>
        /// Drops cached offline files for this entry only; all three of type, entry id and
        /// repository id must match, so the same id in another repository is kept.
        /// </summary>
        private void RemoveEdoc(Entry entry)
        {
            Mvx.IoCProvider.Resolve<IFileCacheManager>().RemoveFilesWithPredicate((request) => {
                return request.Type == FileCacheType.OfflineEdoc && request.EntryId == entry.Entity.EntryID && request.GetRepositoryIdFromParameter() == entry.Entity.RepositoryID;
            }, true);
        }

        /// <summary>
        /// Stores file path, checksum, modify time and removed flag for an entry in the current
        /// repository, creating the row when missing, then updates the cache, IEntryManager and the
        /// listing. With no repository selected it saves nothing.
        /// </summary>
        public void SaveEntryInfo(int docId, string localpath, string checksum, DateTime modifytime, bool removed)
        {
            if (_currentOfflineEntryCache == null)
            {
                return;
            }
            OfflineEntry entity = null;
            lock (_offlineEntryRepository)
            {
                // The row is keyed by CurrentRepositoryId; EntryInfo is not changed here, so an
                // existing row keeps its stored entity JSON.
                entity = _offlineEntryRepository.GetEntity(CurrentRepositoryId, docId) ?? new OfflineEntry(CurrentRepositoryId, docId);
                entity.OfflineFilePath = localpath;
                entity.OfflineFileCheckSum = checksum;
                entity.Removed = removed;
                entity.EdocModifyTime = modifytime;
                _offlineEntryRepository.SaveEntity(entity);
            }

            // Entity is rebuilt from the stored EntryInfo so the cache and IEntryManager get the
            // saved entity, not the caller's data.
            entity.Entity = JsonConvert.DeserializeObject<EntryEntity>(entity.EntryInfo);
            lock (_currentOfflineEntryCache)
            {
                _currentOfflineEntryCache[docId] = entity;
            }
            // Lets IEntryManager refresh its copy of this entry, if it holds one, before the
            // listing refresh.
            Mvx.IoCProvider.Resolve<IEntryManager>().UpdateOfflineEntryIfExists(entity.Entity.RepositoryID, docId, entity.Entity);
            FireRefreshed();
        }

        /// <summary>
        /// Creates or updates the record for an entry in the current repository from the given
        /// entity and returns it; returns null and saves nothing when no repository is selected.
        /// Every make-offline path calls this before saving detail rows, because those rows hang
        /// off this record's Id.
        /// </summary>
        private OfflineEntry SaveEntryInfo(int docId, EntryEntity entryEntity, bool notRoot = false, bool refresh = true)
        {
            if (_currentOfflineEntryCache == null)
            {
                return null;
            }
            OfflineEntry entity = null;
            lock (_offlineEntryRepository)
            {
                // Fetched under the repository lock so concurrent saves for the same entry work on
                // the stored row one at a time.
                entity = _offlineEntryRepository.GetEntity(CurrentRepositoryId, docId) ?? new OfflineEntry(CurrentRepositoryId, docId);
                entity.Type = entryEntity.IsFolder ? OfflineEntryType.Folder : OfflineEntryType.Document;
                entity.EntryInfo = JsonConvert.SerializeObject(entryEntity);
                entity.ParentEntryId = entryEntity.ParentID;
                // NotRoot only ever turns on here: a stored true stays true even when false is
                // passed. Callers that want to reset it delete the record first.
                entity.NotRoot = entity.NotRoot || notRoot;
                entity.ETag = entryEntity.ETag;
                entity.EdocModifyTime = entryEntity.EdocModifyTime;
                _offlineEntryRepository.SaveEntity(entity);
            }

            // Round-tripping through JSON gives the cache its own Entity object, so later edits to
            // the caller's entryEntity do not reach the cache.
            entity.Entity = JsonConvert.DeserializeObject<EntryEntity>(entity.EntryInfo);
            lock (_currentOfflineEntryCache)
            {
                _currentOfflineEntryCache[docId] = entity;
            }
            // When refresh is on, IEntryManager is updated with the caller's entity and the
            // offline listing is refreshed.
            if (refresh)
            {
                Mvx.IoCProvider.Resolve<IEntryManager>().UpdateOfflineEntryIfExists(entryEntity.RepositoryID, docId, entryEntity);
                FireRefreshed();
            }
            return entity;
        }

        /// <summary>
        /// Copies LastDate into the record's entity, saves the new JSON, and pushes the record to
        /// the current cache, IEntryManager and the listing; it does nothing when no repository is
        /// selected.
        /// </summary>
        public void UpdateOfflineEntryLastDate(OfflineEntry offlineEntry, EntryEntity entryEntity)
        {
            if (_currentOfflineEntryCache == null)
            {
                return;
            }
            lock (_offlineEntryRepository)
            {
                // The cached record's Entity is changed in place and then serialized, so the
                // stored JSON and the cached object agree.
                offlineEntry.Entity.LastDate = entryEntity.LastDate;
                offlineEntry.EntryInfo = JsonConvert.SerializeObject(offlineEntry.Entity);
                _offlineEntryRepository.SaveEntity(offlineEntry);
            }

            lock (_currentOfflineEntryCache)
            {
                _currentOfflineEntryCache[offlineEntry.EntryId] = offlineEntry;
            }
            Mvx.IoCProvider.Resolve<IEntryManager>().UpdateOfflineEntryIfExists(
                offlineEntry.Entity.RepositoryID,
                offlineEntry.EntryId,
                offlineEntry.Entity
            );
            FireRefreshed();
        }

        /// <summary>
        /// Removes one entry's record from the current cache, the repository cache and the
        /// database, deleting its offline file if present, then marks the offline parent as
        /// changed.
        /// </summary>
        private void DeleteEntryInfo(Entry entry)
        {
            // The current cache is cleared first under its own lock; when the entry belongs to the
            // current repository this is the same inner dictionary as the one handled below.
            if (_currentOfflineEntryCache != null)
            {
                lock (_currentOfflineEntryCache)
                {
                    _currentOfflineEntryCache.Remove(entry.Entity.EntryID);
                }
            }
            // An unknown repository skips both the cache and the database steps and the parent
            // update.
            if (!_offlineEntryCache.ContainsKey(entry.Entity.RepositoryID))
            {
                return;
            }
            // The file path is read from the cached record before it is dropped, so the file can
            // still be found.
            lock (_offlineEntryCache)
            {
                // delete edoc file
                if (_offlineEntryCache[entry.Entity.RepositoryID].TryGetValue(
                    entry.Entity.EntryID,
                    out OfflineEntry offlineEntry
                ) && !string.IsNullOrEmpty(offlineEntry.OfflineFilePath)) {
                    // Exists is checked first so a missing file does not lead to a delete call.
                    if (Mvx.IoCProvider.Resolve<IOfflineFileStore>().Exists(offlineEntry.OfflineFilePath))
                    {
                        Mvx.IoCProvider.Resolve<IOfflineFileStore>().DeleteFile(offlineEntry.OfflineFilePath);
                    }
                }

                _offlineEntryCache[entry.Entity.RepositoryID].Remove(entry.Entity.EntryID);
            }
            // The database row is handled too, since its stored path can differ from the cached
            // one; the second Exists check keeps an already deleted file from being deleted twice.
            lock (_offlineEntryRepository)
            {
                OfflineEntry entity = _offlineEntryRepository.GetEntity(entry.Entity.RepositoryID, entry.Entity.EntryID);
                if (entity != null)
                {
                    // delete edoc file
                    if (!string.IsNullOrEmpty(entity.OfflineFilePath))
                    {
                        if (Mvx.IoCProvider.Resolve<IOfflineFileStore>().Exists(entity.OfflineFilePath))
                        {
                            Mvx.IoCProvider.Resolve<IOfflineFileStore>().DeleteFile(entity.OfflineFilePath);
                        }
                    }

                    // Deleted by the row's own Id, after its file is gone.
                    _offlineEntryRepository.DeleteEntity(entity.Id);
                }
            }

            // An offline parent gets LastDate set to now and saved, so its listing shows that its
            // contents changed.
            OfflineEntry parentEntry = GetOfflineEntry(entry.Entity.RepositoryID, entry.Entity.ParentID);
            if(parentEntry != null)
            {
                parentEntry.Entity.LastDate = DateTime.UtcNow;
                UpdateOfflineEntryLastDate(parentEntry, parentEntry.Entity);
            }

        }

        /// <summary>
        /// Stored as JSON under DocumentInfoKey for the current repository's record.
        /// </summary>
        private void SaveDocumentInfo(int docId, GetDocumentInfoResponse response)
        {
            SaveDetailInfo(docId, OfflineEntryDetail.DocumentInfoKey, JsonConvert.SerializeObject(response));
        }

        /// <summary>
        /// Null when the record or the detail row is missing or the stored text is blank; otherwise
        /// the JSON is read back into a response object.
        /// </summary>
        public GetDocumentInfoResponse GetDocumentInfo(Entry offlineEntry)
        {
            string documentInfo = GetDetailInfo(offlineEntry, OfflineEntryDetail.DocumentInfoKey);
            if (string.IsNullOrWhiteSpace(documentInfo)) {
                return null;
            }
            return JsonConvert.DeserializeObject<GetDocumentInfoResponse>(documentInfo);
        }

        /// <summary>
        /// Stored as JSON under EdocInfoKey; MakeEdocOffline writes it before it starts the
        /// download.
        /// </summary>
        private void SaveEdocInfo(int docId, GetEdocInfoResponse response)
        {
            SaveDetailInfo(docId, OfflineEntryDetail.EdocInfoKey, JsonConvert.SerializeObject(response));
        }

        /// <summary>
        /// Null when no edoc info is stored for the entry's record.
        /// </summary>
        public GetEdocInfoResponse GetEdocInfo(Entry offlineEntry)
        {
            string edocInfo = GetDetailInfo(offlineEntry, OfflineEntryDetail.EdocInfoKey);
            if (string.IsNullOrWhiteSpace(edocInfo))
            {
                return null;
            }
            return JsonConvert.DeserializeObject<GetEdocInfoResponse>(edocInfo);
        }

        /// <summary>
        /// Stores the page size list under ImageDimensionKey for the current repository's record.
        /// </summary>
        private void SaveImageDimension(int docId, List<GetImageDimensionResponse> response)
        {
            SaveDetailInfo(docId, OfflineEntryDetail.ImageDimensionKey, JsonConvert.SerializeObject(response));
        }

        /// <summary>
        /// Null when no dimensions are stored; otherwise one item per page in the order they were
        /// saved.
        /// </summary>
        public List<GetImageDimensionResponse> GetImageDimension(Entry offlineEntry)
        {
            string imageDimension = GetDetailInfo(offlineEntry, OfflineEntryDetail.ImageDimensionKey);
            if (string.IsNullOrWhiteSpace(imageDimension))
            {
                return null;
            }
            return JsonConvert.DeserializeObject<List<GetImageDimensionResponse>>(imageDimension);
        }

        /// <summary>
        /// Stored under MetadataKey, keyed by the current repository's record for that id.
        /// </summary>
        private void SaveMetadata(int docId, GetEntryMetadataResponse response)
        {
            SaveDetailInfo(docId, OfflineEntryDetail.MetadataKey, JsonConvert.SerializeObject(response));
        }

        /// <summary>
        /// Null when no metadata is stored for the entry's record.
        /// </summary>
        public GetEntryMetadataResponse GetMetadata(Entry offlineEntry)
        {
            string medataResponse = GetDetailInfo(offlineEntry, OfflineEntryDetail.MetadataKey);
            if (string.IsNullOrWhiteSpace(medataResponse))
            {
                return null;
            }
            // Null values in the JSON are ignored, so properties missing from it keep the defaults
            // of the response type.
            return JsonConvert.DeserializeObject<GetEntryMetadataResponse>(medataResponse, new JsonSerializerSettings {
                NullValueHandling = NullValueHandling.Ignore
            });
        }

        /// <summary>
        /// Creates or updates one detail row. The entry's record must exist first, because the row
        /// is keyed by the record's Id; with no record the value is skipped without error.
        /// </summary>
        private void SaveDetailInfo(string repoId, int docId, string key, string value)
        {
            lock (_offlineDetailRepository)
            {
                OfflineEntry entity = _offlineEntryRepository.GetEntity(repoId, docId);
                if (entity == null)
                {
                    return;
                }
                // At most one detail row per record and key: an existing row is overwritten, not
                // duplicated.
                OfflineEntryDetail detailEntity = _offlineDetailRepository.GetEntity(entity.Id, key) ?? new OfflineEntryDetail(entity.Id, key);
                detailEntity.DetailValue = value;
                _offlineDetailRepository.SaveEntity(detailEntity);
            }
        }

        /// <summary>
        /// Uses CurrentRepositoryId as the repository key.
        /// </summary>
        private void SaveDetailInfo(int docId, string key, string value)
        {
            SaveDetailInfo(CurrentRepositoryId, docId, key, value);
        }

        /// <summary>
        /// Uses the repository and entry ids held in the entry's Entity.
        /// </summary>
        private void SaveDetailInfo(Entry offlineEntry, string key, string value)
        {
            SaveDetailInfo(offlineEntry.Entity.RepositoryID, offlineEntry.Entity.EntryID, key, value);
        }

        /// <summary>
        /// Returns null when either the record or the detail row is missing, so callers treat both
        /// cases the same.
        /// </summary>
        private string GetDetailInfo(string repoId, int docId, string key)
        {
            lock (_offlineDetailRepository)
            {
                OfflineEntry entity = _offlineEntryRepository.GetEntity(repoId, docId);
                if (entity == null)
                {
                    return null;
                }
                OfflineEntryDetail detailEntity = _offlineDetailRepository.GetEntity(entity.Id, key);
                if (detailEntity == null)
                {
                    return null;
                }
                return detailEntity.DetailValue;
            }
        }

        /// <summary>
        /// Uses CurrentRepositoryId as the repository key.
        /// </summary>
        private string GetDetailInfo(int docId, string key)
        {
            return GetDetailInfo(CurrentRepositoryId, docId, key);
        }

        /// <summary>
        /// Uses the repository and entry ids held in the entry's Entity.
        /// </summary>
        private string GetDetailInfo(Entry offlineEntry, string key)
        {
            return GetDetailInfo(offlineEntry.Entity.RepositoryID, offlineEntry.Entity.EntryID, key);
        }

        /// <summary>
        /// Deletes one detail row; does nothing when the record or the row is missing.
        /// </summary>
        private void DeleteDetailInfo(Entry entry, string key)
        {
            lock (_offlineDetailRepository)
            {
                OfflineEntry entity = _offlineEntryRepository.GetEntity(entry.Entity.RepositoryID, entry.Entity.EntryID);
                if (entity == null)
                {
                    return;
                }
                OfflineEntryDetail detailEntity = _offlineDetailRepository.GetEntity(entity.Id, key);
                if (detailEntity == null)
                {
                    return;
                }
                _offlineDetailRepository.DeleteEntity(detailEntity.Id);
            }
        }

        /// <summary>
        /// Deletes the document-info, edoc-info and image-dimension rows of the entry's record;
        /// each key is checked separately, so missing rows are skipped.
        /// </summary>
        private void DeleteAllDetailInfos(Entry entry)
        {
            lock (_offlineDetailRepository)
            {
                OfflineEntry entity = _offlineEntryRepository.GetEntity(entry.Entity.RepositoryID, entry.Entity.EntryID);
                if (entity == null)
                {
                    return;
                }

                OfflineEntryDetail detailEntity = _offlineDetailRepository.GetEntity(entity.Id, OfflineEntryDetail.DocumentInfoKey);
                if (detailEntity != null)
                    _offlineDetailRepository.DeleteEntity(detailEntity.Id);

                detailEntity = _offlineDetailRepository.GetEntity(entity.Id, OfflineEntryDetail.EdocInfoKey);
                if (detailEntity != null)
                    _offlineDetailRepository.DeleteEntity(detailEntity.Id);

                detailEntity = _offlineDetailRepository.GetEntity(entity.Id, OfflineEntryDetail.ImageDimensionKey);
                if (detailEntity != null)
                    _offlineDetailRepository.DeleteEntity(detailEntity.Id);
            }
        }

        /// <summary>
        /// Stores page text on the record, raises OfflineDocumentAdded, and copies the text into
        /// the cached record; nothing happens, and no event fires, when the record does not exist.
        /// </summary>
        public void SaveAllPagesText(string repoId, int docId, string text)
        {
            lock (_offlineEntryRepository)
            {
                OfflineEntry entity = _offlineEntryRepository.GetEntity(repoId, docId);
                if (entity != null)
                {
                    entity.AllPagesText = text;
                    _offlineEntryRepository.SaveEntity(entity);

                    // Raised while the repository lock is still held, so a handler that calls back
                    // into this manager runs inside that lock.
                    OfflineDocumentAdded?.Invoke(this, entity);

                    // The cached record is a separate object from the row just saved, so its text
                    // is updated here to keep ShouldGetAllPagesText and readers in step.
                    lock (_offlineEntryCache)
                    {
                        if (_offlineEntryCache.ContainsKey(repoId))
                        {
                            if (_offlineEntryCache[repoId].ContainsKey(docId))
                            {
                                _offlineEntryCache[repoId][docId].AllPagesText = text;
                            }
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Detaches from the current repository on logout; the repository caches stay loaded, so
        /// the next Init call reuses them.
        /// </summary>
        private void HandleLogout(LogoutMessage message)
        {
            // A forms server switch keeps the current repository selected.
            if (message.IsSwitchingFormsServer)
            {
                return;
            }
            _currentOfflineEntryCache = null;
        }

        /// <summary>
        /// Starts offline sync only when a repository is signed in, the server meets the 1030
        /// version check, and the cache has a key for the settings' CurrentRepositoryId; an empty
        /// dictionary under that key still counts.
        /// </summary>
        public void SyncOfflineDocument(bool IsFromAppWakeup = false, bool isManualSync = false)
        {
            // Only Sync when logined an has cached somethig
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn &&
                    Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1030AndUp &&
                    _offlineEntryCache.ContainsKey(Mvx.IoCProvider.Resolve<IUserSettingsManager>().CurrentRepositoryId))
            {
                OfflineSyncOperation.OfflineSync(IsFromAppWakeup, isManualSync);
            }
        }

        public void SyncOfflineTasks()
        {
            // The in-progress state is cleared before a new draft sync starts, so an earlier
            // unfinished run does not block this one.
            OfflineSyncDraftOperation.clearInProgressSync();
            OfflineSyncDraftOperation.OfflineSync(false);
        }

        /// <summary>
        /// Runs from the constructor under the cache lock and fills in missing file paths and
        /// checksums for loaded records, saving only the records it changed.
        /// </summary>
        private void HandleFileWithoutCheckSum()
        {
            foreach (var entryCacheDictionary in _offlineEntryCache.Values)
            {
                foreach (var offlineEntry in entryCacheDictionary.Values)
                {
                    bool shouldSave = false;
                    if (string.IsNullOrEmpty(offlineEntry.OfflineFilePath))
                    {
                        // Builds the same kind of OfflineEdoc request the file cache uses, so
                        // GetLocalPath can find a file already downloaded for this entry and
                        // repository.
                        var request = new FileCacheRequest(
                                offlineEntry.EntryId, FileCacheType.OfflineEdoc,
                                "repoId=" + offlineEntry.Entity.RepositoryID + "&id=" + offlineEntry.EntryId)
                        {
                            HttpRequest = new GetExportFileEdocWS() { RequestData = new GetExportFileEdocRequest() { EntryId = offlineEntry.EntryId } },
                            Extension = offlineEntry.Entity.Extension
                        };

                        // Only a non-empty path is taken; otherwise the record stays without a
                        // path and is not saved unless something else changes.
                        string path = Mvx.IoCProvider.Resolve<IFileCacheManager>().GetLocalPath(request);

                        if (!string.IsNullOrEmpty(path))
                        {
                            offlineEntry.OfflineFilePath = path;
                            shouldSave = true;
                        }
                    }

                    if (!string.IsNullOrEmpty(offlineEntry.OfflineFilePath) && string.IsNullOrEmpty(offlineEntry.OfflineFileCheckSum))
                    {
                        // Every entry with a path but no checksum is saved with the checksum "-1". That includes
                        // paths found just above and paths that were already stored.
                        offlineEntry.OfflineFileCheckSum = "-1";
                        shouldSave = true;
                    }

                    // Each record is saved at most once, even when both its path and its checksum
                    // were filled in.
                    if (shouldSave)
                    {
                        _offlineEntryRepository.SaveEntity(offlineEntry);
                    }
                }
            }
        }
    }
}
