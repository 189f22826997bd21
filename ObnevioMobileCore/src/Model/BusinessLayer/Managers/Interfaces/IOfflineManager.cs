using System.Collections.Generic;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Document;
using Obnevio.Mobile.Core.Network.Metadata;
using System;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces
{
    /// <summary>
    /// Contract for offline documents and folders. Entries are grouped by repository id, and the
    /// overloads without a repository id use the current repository.
    /// </summary>
    public interface IOfflineManager
    {
        /// <summary>
        /// For testing since offline manager is independent of network
        /// </summary>
        bool Authenticated { get; set; }

        /// <summary>
        /// Offline document added
        /// </summary>
        event System.EventHandler<OfflineEntry> OfflineDocumentAdded;

        /// <summary>
        /// Offline document removed
        /// </summary>
        event System.EventHandler<Entry> OfflineDocumentRemoved;

        /// <summary>
        /// Offline listing refreshed
        /// </summary>
        event System.EventHandler OnListingRefreshed;

        /// <summary>
        /// Get all offline entries grouped by repository id.
        /// </summary>
        /// <returns></returns>
        Dictionary<string, List<Entry>> GetAllEntries();

        /// <summary>
        /// GET all entries in some repository.
        /// </summary>
        /// <returns>A list of all dictionary where keys are repository ids and value are offline entries contained in this repository</returns>
        Dictionary<string, List<OfflineEntry>> GetAllOfflineEntries();

        /// <summary>
        /// Get Document Info for this document.
        /// </summary>
        /// <param name="offlineEntry">The document be queried</param>
        /// <returns>The saved attribute information</returns>
        GetDocumentInfoResponse GetDocumentInfo(Entry offlineEntry);

        /// <summary>
        /// GetEdoc for this offlineEntry from local database.
        /// </summary>
        /// <param name="offlineEntry">Offline entry to retrieve edoc for</param>
        /// <returns>edoc or null if there is an error. GetEdocInfoResponse</returns>
        GetEdocInfoResponse GetEdocInfo(Entry offlineEntry);

        /// <summary>
        /// Gets all entries with current repository
        /// </summary>
        /// <returns>A list of all offline entries</returns>
        List<Entry> GetEntries();

        /// <summary>
        /// Gets a single offline entry's basic properties (name, id)
        /// </summary>
        /// <param name="entryId">Entry Id</param>
        /// <returns>The offline entry's basic properties</returns>
        Entry GetEntry(int entryId);

        /// <summary>
        /// Gets a single offline entry's basic properties(name,id)
        /// </summary>
        /// <param name="repoId">Repository Id</param>
        /// <param name="entryId">Entry Id</param>
        /// <returns>The offline entry's basic properties</returns>
        Entry GetEntry(string repoId, int entryId);

        /// <summary>
        /// Get Image dimension for this document.
        /// </summary>
        /// <param name="offlineEntry">The document be queried</param>
        /// <returns>The saved page dimensions</returns>
        List<GetImageDimensionResponse> GetImageDimension(Entry offlineEntry);

        /// <summary>
        /// Get Entry Metadata for this document.
        /// </summary>
        /// <param name="offlineEntry">The document be queried</param>
        /// <returns>The save metadata</returns>
        GetEntryMetadataResponse GetMetadata(Entry offlineEntry);

        /// <summary>
        /// Returns the corresponding OfflineEntry for a certain Entry.
        /// </summary>
        /// <param name="entry"> the Entry we want to retrieve the corresponding OfflineEntry for.</param>
        /// <returns></returns>
        OfflineEntry GetOfflineEntry(Entry entry);

        /// <summary>
        /// GET all offline entries in some repository.
        /// </summary>
        /// <param name="repositoryId">Repository Id</param>
        /// <returns>A dictionary where keys are entity ids and value are offline entries</returns>
        Dictionary<int, OfflineEntry> GetOfflineEntry(string repositoryId);

        /// <summary>
        /// GET an offline entry given an entry id. Current repository is used to search for this entry.
        /// </summary>
        /// <param name="repositoryId">Repository Id</param>
        /// <param name="entryId">Entry Id</param>
        /// <returns>The corresponding offline entry</returns>
        OfflineEntry GetOfflineEntry(string repositoryId, int entryId);

        /// <summary>
        /// Gets info about the entries contained inside an offline folder with properties.
        /// </summary>
        /// <param name="parentId">The parent folder to retrieve entries for.</param>
        /// <returns></returns>
        List<Entry> GetSubEntries(int parentId);

        /// <summary>
        /// Gets info about the entries contained inside an offline folder with properties.
        /// </summary>
        /// <param name="repository">The repo id.</param>
        /// <param name="parentId">The parent folder to retrieve entries for.</param>
        /// <returns></returns>
        List<Entry> GetSubEntries(string repository, int parentId);

        /// <summary>
        /// Init for repository
        /// </summary>
        /// <param name="repositoryId">Repository id</param>
        void InitCacheForRepositoryId(string repositoryId);

        /// <summary>
        /// Initialize offline entries for current repository
        /// </summary>
        void InitForCurrentRepository();

        /// <summary>
        /// Determines if an offline entry exists for the given entry id.
        /// </summary>
        /// <param name="id">entryId</param>
        /// <returns>true if the entry exists and false otherwise</returns>
        bool IsEntryOffline(int id);

        /// <summary>
        /// Determines if an offline entry exists for the given entry.
        /// </summary>
        /// <param name="repositoryId">Repository Id</param>
        /// <param name="id">entryId</param>
        /// <returns>true if the entry exists and false otherwise</returns>
        bool IsEntryOffline(string repositoryId, int id);

        /// <summary>
        /// Saves a document and its properties to the offline database.
        /// </summary>
        /// <param name="docId">The document to save offline</param>
        /// <param name="doneAction">Action taken when finish</param>
        /// <param name="failAction">Action taken when error occured and offline fails</param>
        /// <param name="progressAction">Action taken when progress update occures</param>
        /// <param name="notRoot">Whether making a document or folder offline operation is a root operation</param>
        void MakeDocumentOffline(int docId, Action doneAction, Action<Error> failAction, Action<double> progressAction = null, bool notRoot = false);

        /// <summary>
        /// Saves a document and its properties to the offline database.
        /// </summary>
        /// <param name="docId">The document to save offline.</param>
        /// <param name="notRoot">Whether making a document or folder offline operation is a root operation</param>
        /// <returns>OfflineEntry and the error.</returns>
        Task<Tuple<OfflineEntry, Error>> MakeDocumentOfflineAsync(int docId, bool notRoot = false);

        /// <summary>
        /// Saves a folder and its properties to the offline database.
        /// </summary>
        /// <param name="folderId">The folder to save offline</param>
        /// <param name="doneAction">Action taken when finish</param>
        /// <param name="failAction">Action taken when an error occurs and offlining does not succeed</param>
        /// <param name="notRoot">Whether making a document or folder offline operation is a root operation</param>
        void MakeFolderOffline(int folderId, Action doneAction, Action<Error> failAction, bool notRoot = false);

        /// <summary>
        /// Saves a folder and its properties to the offline database.
        /// </summary>
        /// <param name="folderId">The Folder to save offline.</param>
        /// <param name="notRoot">Whether making a document or folder offline operation is a root operation</param>
        /// <returns>OfflineEntry and the error.</returns>
        Task<Tuple<OfflineEntry, Error>> MakeFolderOfflineAsync(int folderId, bool notRoot = false);

        /// <summary>
        /// Determines whether a document was updated successfully while we have the offline document available.
        /// </summary>
        /// <param name="docId">The document which the id refers to.</param>
        /// <returns>whether the document is updated successfully while its offline document is also available.</returns>
        bool OnlineEdocChanged(int docId);

        /// <summary>
        /// Removes Documents that are saved offline.
        /// </summary>
        void RemoveAllOfflineDocuments();

        /// <summary>
        /// Removes an entry from the offline database.
        /// </summary>
        /// <param name="entry">The document to remove.</param>
        /// <param name="fromRoot">Whether marking an entry as removed offline is due to a root operation</param>
        /// <param name="notify">If trigger is needed for removing offline entry</param>
        void RemoveOfflineEntry(Entry entry, bool fromRoot = true, bool notify = true);

        /// <summary>
        /// Save the text for all pages of this document
        /// </summary>
        /// <param name="repoId">Repository id</param>
        /// <param name="docId">Document id</param>
        /// <param name="text">The text is a json serialized for one document's all pages</param>
        void SaveAllPagesText(string repoId, int docId, string text);

        /// <summary>
        /// Saves the entry after obtaining it from the online server
        /// </summary>
        /// <param name="docId">The document Id</param>
        /// <param name="localpath">The local path of the document</param>
        /// <param name="checksum">The checksum</param>
        /// <param name="modifytime">The date that the document was last modified</param>
        /// <param name="removed">True, if there should be an entry marked as removed</param>
        void SaveEntryInfo(int docId, string localpath, string checksum, DateTime modifytime, bool removed);

        /// <summary>
        /// Synchronzie offline database with the server database. If the number of
        /// concurrent request is higher than 300, the app crashes(requests don't return
        /// from the server), so if the number of offline documents is higher than 300 we
        /// should get them only when the app wakes up.
        /// </summary>
        /// <param name="IsFromAppWakeup">Indicates whether sync is caused by app not being idle, and automatically has to sync offline
        /// documents and forms.</param>
        /// <param name="isManualSync">shows whether synchronization is manually done by the user or not.</param>
        void SyncOfflineDocument(bool IsFromAppWakeup = false, bool isManualSync = false);

        /// <summary>
        /// Synchronzie offline task and forms.
        /// </summary>
        void SyncOfflineTasks();

        /// <summary>
        /// Update an offline entry with the online one
        /// </summary>
        /// <param name="offlineEntry">Offline entry needs to be updated</param>
        /// <param name="entryEntity">Entry contains latest information on said offline entry</param>
        void UpdateOfflineEntryLastDate(OfflineEntry offlineEntry, EntryEntity entryEntity);
    }
}
