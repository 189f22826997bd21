using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces
{
    /// <summary>
    /// Caches the Entry objects of each repository by entry id (offline entries apart), keeps them
    /// up to date from listing rows and tracks the highlighted and starred entries.
    /// </summary>
    public interface IEntryManager
    {
        /// <summary>
        /// Entry ids that demo mode treats apart (their shortcuts stay usable).
        /// </summary>
        List<int> ExceptionEntryIds { get; set; }

        /// <summary>
        /// The one entry shown highlighted; setting it unhighlights the previous one.
        /// </summary>
        Entry HighlightedEntry { get; set; }

        bool ContainsEntry(int entryId, string repoId = null);

        /// <summary>
        /// The cached entry with this id, created (not yet loaded) when it is not cached.
        /// </summary>
        Entry GetEntry(int entryId, string repoId = null);

        Entry GetOfflineEntry(string repoGuid, int entryId, EntryEntity entity);

        void UpdateOfflineEntryIfExists(string repoGuid, int entryId, EntryEntity entity);

        void RemoveOfflineEntryFromCache(string repoGuid, int entryId);

        void UpdateEntryUsingDictionary(Dictionary<string, object> dictionary, string repoId = null);

        int UpdateAncestorsUsingDictionary(List<Dictionary<string, object>> rows, string repoId = null);

        void UpdateEntriesUsingDictionary(List<Dictionary<string, object>> rows, string repoId = null);

        void GetAllStarredEntries();

        void SyncStarredEntries(int[] entryIds);

        void AddStarredEntries(int[] entryIds);

        void RemoveStarredEntries(int[] entryIds);
    }
}
