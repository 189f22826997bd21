/*
 * Keeps one live Entry object per entry id for each repository, so every caller works on the same
 * instance and later updates change it in place. GetEntry finds or creates that entry. The
 * creation step builds entity and permission records whose ids are hashes of the repository, the
 * entry id and the user. The dictionary update methods copy server key/value rows onto those
 * entities by reflection, and they write them to the local repositories only in offline mode. A
 * separate offline cache, the starred-entry list and the highlighted entry sit beside the
 * per-repository caches. A logout message clears the logged-out repository's cache and the starred
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using MvvmCross;
using Obnevio.Mobile.Core.Util;
using MvvmCross.Plugin.Messenger;
using Obnevio.Mobile.Core.Network.Listing;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.DataAccessLayer;
using System;
using System.Reflection;
using System.Collections.Concurrent;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers
{
	public class EntryManager : IEntryManager
	{
		static EntryManager _instance;
		public static EntryManager Instance
		{
			// Created on first access; the constructor resolves IMvxMessenger, so the IoC
			// container must be set up before Instance is first read.
			get { return _instance ?? (_instance = new EntryManager()); }
		}

		// Per-repository caches: outer key = repoGUID value = cache of entries for that repo.
		private readonly ConcurrentDictionary<string, ConcurrentDictionary<int, Entry>> _perRepoCaches
			= new ConcurrentDictionary<string, ConcurrentDictionary<int, Entry>>();

		/// <summary>
		/// Reassigned by every ContainsEntry and GetEntry call to the active repository's cache
		/// (RepoGUID, falling back to RepoName), so it always follows the current settings rather
		/// than a fixed repository.
		/// </summary>
		private ConcurrentDictionary<int, Entry> _currentEntryCache;

		public List<int> ExceptionEntryIds { get; set; }

		Entry _highlightedEntry;
		public Entry HighlightedEntry
		{
			get { return _highlightedEntry; }
			// Ensures this property leaves at most one entry with ShouldHighlight set: the old
			// entry is cleared before the new one is flagged, and assigning the same entry again
			// does nothing.
			set
			{
				if (_highlightedEntry == value) return;

				if (_highlightedEntry != null)
				{
					_highlightedEntry.ShouldHighlight = false;
				}
				_highlightedEntry = value;
				if (_highlightedEntry != null)
				{
					_highlightedEntry.ShouldHighlight = true;
				}
			}
		}

		EntryRepository _repository = new EntryRepository();
		EntryPermissionRepository _permissionRepository = new EntryPermissionRepository();

		private List<Entry> _starredEntries = new List<Entry>();
		private ConcurrentDictionary<int, Entry> _offlineEntryCache = new ConcurrentDictionary<int, Entry>();

		public EntryManager()
		{
			var messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
			// The returned subscription token is not kept, so the strong reference is what keeps
			// the logout handler subscribed.
			messenger.Subscribe<LogoutMessage>((message) => HandleLogout(message), MvxReference.Strong);
		}

		/// <summary>
		/// Returns the cache for the given repository, creating it if it does not exist yet.
		/// </summary>
		private ConcurrentDictionary<int, Entry> GetCacheForRepository(string repoId)
		{
			// A blank repository id gives no cache, so ContainsEntry then answers false and
			// GetEntry returns null.
			if (string.IsNullOrWhiteSpace(repoId))
			{
				return null;
			}
			ConcurrentDictionary<int, Entry> cache = null;
			if (!_perRepoCaches.TryGetValue(repoId, out cache) || cache == null)
			{
				cache = new ConcurrentDictionary<int, Entry>();
				_perRepoCaches.TryAdd(repoId, cache);
			}
			return cache;
		}

		/// <summary>
		/// An explicit repoId takes precedence over the active repository; like GetEntry, it also
		/// refreshes _currentEntryCache as a side effect.
		/// </summary>
		public bool ContainsEntry(int entryId, string repoId = null)
		{
			var repoGUID = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoGUID ?? Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName;
			_currentEntryCache = GetCacheForRepository(repoGUID);

			ConcurrentDictionary<int, Entry> cache = repoId != null
				? GetCacheForRepository(repoId)
				: _currentEntryCache;
			return cache != null && cache.ContainsKey(entryId);
		}

		/// <summary>
		/// Gets an entry using entry ID
		/// </summary>
		/// <param name="entryId">Entry identifier.</param>
		/// <param name="repoId">Optional repository identifier.</param>
		public Entry GetEntry(int entryId, string repoId = null)
		{
			// Id 0 means "no entry" and is never cached or created.
			if (entryId == 0)
			{
				return null;
			}

			var repoGUID = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoGUID ?? Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName;
			_currentEntryCache = GetCacheForRepository(repoGUID);

			// Select the repo-specific cache
			ConcurrentDictionary<int, Entry> cacheToUse = repoId != null
				? GetCacheForRepository(repoId)
				: _currentEntryCache;
			Entry entry = null;
			if (cacheToUse != null)
			{
				// On a miss, a placeholder Entry is created that carries only ids and is cached,
				// so later dictionary updates fill this same object. For example, entry 42 in
				// repository "R" for user "U" gets entity Id hash("R42") and permission Id
				// hash("R42U").
				if (!cacheToUse.TryGetValue(entryId, out entry) || entry == null)
				{
					// build entity and permission with appropriate repo settings
					var userSID = Mvx.IoCProvider.Resolve<IUserSettingsManager>().UserSID ?? Mvx.IoCProvider.Resolve<IUserSettingsManager>().Username;
					var newEntity = new Contracts.EntryEntity
					{
						Id = GetEntityIDForEntry(entryId, repoId ?? repoGUID),
						EntryID = entryId,
						RepositoryID = repoId ?? repoGUID
					};
					var newPermissionEntity = new Contracts.EntryPermissionEntity
					{
						Id = GetPermissionEntityIDForEntry(entryId, repoId ?? repoGUID, userSID),
						EntryID = entryId,
						RepositoryID = repoId ?? repoGUID,
						UserID = userSID
					};
					entry = new Entry(newEntity, newPermissionEntity);
					cacheToUse.TryAdd(entryId, entry);
				}
			}

			return entry;
		}

		/// <summary>
		/// Keys the offline cache on a hash of "guid_id", e.g. "R_42", which is independent of the
		/// per-repository caches.
		/// </summary>
		private int GetOfflineEntryCacheId(string repoGuid, int entryId)
		{
			return Mvx.IoCProvider.Resolve<IDeviceUtil>().ProduceHashCode($"{repoGuid}_{entryId}");
		}

		/// <summary>
		/// Returns the cached offline entry if there is one; otherwise it builds one from the
		/// entity, without a permission entity. With no cached entry and a null entity, the result
		/// is null.
		/// </summary>
		public Entry GetOfflineEntry(string repoGuid, int entryId, EntryEntity entity)
		{
			Entry entry = null;
			var cacheId = GetOfflineEntryCacheId(repoGuid, entryId);
			if (!_offlineEntryCache.TryGetValue(cacheId, out entry))
			{
				if (entity != null)
				{
					entry = new Entry(entity, null);
					_offlineEntryCache.TryAdd(cacheId, entry);
				}
			}
			return entry;
		}

		/// <summary>
		/// Only changes an entry already in the offline cache; it never creates one.
		/// </summary>
		public void UpdateOfflineEntryIfExists(string repoGuid, int entryId, EntryEntity entity)
		{
			Entry entry = null;
			var cacheId = GetOfflineEntryCacheId(repoGuid, entryId);
			if (_offlineEntryCache.TryGetValue(cacheId, out entry))
			{
				entry?.UpdateEntityProperties(entity);
			}
		}

		public void RemoveOfflineEntryFromCache(string repoGuid, int entryId)
		{
			Entry entry;
			var cacheId = GetOfflineEntryCacheId(repoGuid, entryId);
			_offlineEntryCache.TryRemove(cacheId, out entry);
		}

		/// <summary>
		/// Precondition: the row needs an "ID" or "Id" key whose value is an int or a parsable
		/// string, with "ID" winning when both are present. A non-zero id is also needed so that
		/// GetEntry returns an entry to dereference.
		/// </summary>
		void InternalUpdateEntryUsingDictionary(Dictionary<string, object> dictionary, out EntryEntity entity, out EntryPermissionEntity permissionEntity, string repoId = null, bool silentUpdate = false)
		{
			var rawEntityId = dictionary.ContainsKey("ID") ? dictionary["ID"] : dictionary["Id"];
			var entityId = (rawEntityId is int) ? (int)rawEntityId : int.Parse(rawEntityId.ToString());

			if (dictionary.ContainsKey("Name") && dictionary["Name"].ToString() == @"\")
			{
				dictionary["Name"] = Mvx.IoCProvider.Resolve<IUserSettingsManager>().WrappedRepoName; //ensure that this is not a key value pair from devices that return "\" instead of Repository's name
			}

			Entry entry = GetEntry(entityId, repoId);
			entity = entry.Entity;
			permissionEntity = entry.PermissionEntity;
			// The name is captured before any property is overwritten so the rename check at the
			// end can compare old and new values.
			var oldName = entry.Entity.Name;

			foreach (var kvp in dictionary)
			{
				var key = kvp.Key;

				// Server keys map to EntryEntity properties by name; only "Locked" and
				// "CheckedOut" are renamed. The id keys are skipped because the entity's Id is a
				// derived hash, not the server id.
				switch (key)
				{
					case "ID":
					case "Id":
						continue;
					case "Locked":
						key = "IsLocked";
						break;
					case "CheckedOut":
						key = "IsCheckedOut";
						break;
				}

				try
				{
					// Keys that match no property of EntryEntity are ignored without error.
					PropertyInfo property = typeof(EntryEntity).GetRuntimeProperty(key);
					if (property != null)
					{
						if (kvp.Value == null)
						{
							// null values are ignored
						}
						else
						{
							var valueType = kvp.Value.GetType();
							if (property.PropertyType.GetTypeInfo().IsEnum)
							{
								if (valueType == typeof(string))
								{
									// Enum properties accept only string values, parsed
									// case-insensitively; a non-string value for an enum property
									// is silently skipped.
									property.SetValue(entity, Enum.Parse(property.PropertyType, kvp.Value as string, true), null);
								}
							}
							else
							{
								if (property.PropertyType != valueType)
								{
									// Values of another type are converted, e.g. a long 5 becomes
									// an int 5 for an int property; a failed conversion is caught
									// below and only that property is lost.
									property.SetValue(entity, Convert.ChangeType(kvp.Value, property.PropertyType), null);
								}
								else
								{
									property.SetValue(entity, kvp.Value, null);
								}
							}
						}
					}
				}
				catch (Exception)
				{
					// if something happens with one property, don't fail the others
				}
			}
			// The permissions string goes to the permission entity, not to EntryEntity.
			if (dictionary.ContainsKey("PermissionsString"))
			{
				permissionEntity.PermissionsString = dictionary["PermissionsString"].ToString();
			}
			entry.UpdateImages();
			// Both public callers pass silentUpdate as true, so they take the
			// SetRefreshTimeSilently branch.
			if (silentUpdate == false)
			{
				entry.RefreshedTime = DateTime.Now;
			}
			else
			{
				entry.SetRefreshTimeSilently(DateTime.Now);
			}

			// A rename is only reported when there was a previous non-blank name. A placeholder's
			// first fill (null → "Docs") is therefore not a rename, but "Docs" → "Docs2" is.
			if (entry.Entity.Name != oldName && !string.IsNullOrWhiteSpace(oldName))
			{
				entry.ChangeName(entry.Entity.Name);
			}
		}

		public void UpdateEntryUsingDictionary(Dictionary<string, object> dictionary, string repoId = null)
		{
			EntryEntity entity;
			EntryPermissionEntity permissionEntity;

			InternalUpdateEntryUsingDictionary(dictionary, out entity, out permissionEntity, repoId, true);

			// Online, only the in-memory entry changes; offline, both records are saved locally as
			// well.
			if (BaseApp.OfflineMode)
			{
				_repository.SaveEntity(entity);
				_permissionRepository.SaveEntity(permissionEntity);
			}
		}

		/// <summary>
		/// Rows must run from the top ancestor downward. Each row after the first gets the previous
		/// row's id as ParentID, and the last row's id is returned, or 0 for an empty list. For
		/// example, ids 1, 5, 9 give row 5 the ParentID 1 and row 9 the ParentID 5, and the method
		/// returns 9.
		/// </summary>
		public int UpdateAncestorsUsingDictionary(List<Dictionary<string, object>> rows, string repoId = null)
		{
			int parentEntryId = 0;
			foreach (var dictionary in rows)
			{
				if (parentEntryId != 0)
				{
					dictionary["ParentID"] = parentEntryId;
				}

				var rawEntityId = dictionary.ContainsKey("ID") ? dictionary["ID"] : dictionary["Id"];
				parentEntryId = (rawEntityId is int) ? (int)rawEntityId : int.Parse(rawEntityId.ToString());
			}

			UpdateEntriesUsingDictionary(rows, repoId);
			return parentEntryId;
		}

		/// <summary>
		/// All rows are applied before the batch save, so a row that throws stops the loop and
		/// nothing from this call is saved.
		/// </summary>
		public void UpdateEntriesUsingDictionary(List<Dictionary<string, object>> rows, string repoId = null)
		{
			var entityList = new List<EntryEntity>();
			var permissionEntityList = new List<EntryPermissionEntity>();
			for (int i = 0; i < rows.Count; i++)
			{
				var dictionary = rows[i];
				EntryEntity entity;
				EntryPermissionEntity permissionEntity;

				InternalUpdateEntryUsingDictionary(dictionary, out entity, out permissionEntity, repoId, true);

				entityList.Add(entity);
				permissionEntityList.Add(permissionEntity);
			}

			if (BaseApp.OfflineMode)
			{
				_repository.SaveAllEntities(entityList);
				_permissionRepository.SaveAllEntities(permissionEntityList);
			}
		}

		/// <summary>
		/// The repository id and entry id are joined with no separator before hashing; an empty
		/// repoId falls back to the active repository.
		/// </summary>
		private int GetEntityIDForEntry(int entryId, string repoId = null)
		{
			if (string.IsNullOrEmpty(repoId))
			{
				repoId = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoGUID ?? Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName;
			}
			return Mvx.IoCProvider.Resolve<IDeviceUtil>().ProduceHashCode(repoId + entryId.ToString());
		}

		private int GetPermissionEntityIDForEntry(int entryId, string repoId = null, string userId = null)
		{
			if (string.IsNullOrEmpty(repoId))
			{
				repoId = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoGUID ?? Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName;
			}

			if (string.IsNullOrEmpty(userId))
			{
				userId = Mvx.IoCProvider.Resolve<IUserSettingsManager>().UserSID ?? Mvx.IoCProvider.Resolve<IUserSettingsManager>().Username;
			}

			return Mvx.IoCProvider.Resolve<IDeviceUtil>().ProduceHashCode(repoId + entryId.ToString() + userId);
		}

		/// <summary>
		/// Sends the request with its alert suppressed; this method does not handle the response.
		/// </summary>
		public void GetAllStarredEntries()
		{
			var webService = new GetStarredEntryIdsWS
			{
				RequestData = new GetStarredEntryIdsRequest(),
				ShouldShowAlert = false
			};
			webService.Send();
		}

		/// <summary>
		/// Makes the starred set equal to entryIds. For example, current {1,2} and input {2,3} add
		/// 3 and remove 1. Both difference sets are materialized with ToArray before the list is
		/// modified, because newEntries is a lazy query over _starredEntries.
		/// </summary>
		public void SyncStarredEntries(int[] entryIds)
		{
			lock (_starredEntries)
			{
				var newEntries = _starredEntries.Select(entry => entry.Entity.EntryID);
				var entriesToAdd = entryIds.Except(newEntries).ToArray();
				var entriesToRemove = newEntries.Except(entryIds).ToArray();
				foreach (var entryId in entriesToAdd)
				{
					var entry = GetEntry(entryId);
					_starredEntries.Add(entry);
					entry.IsStarred = true;
				}

				foreach (var id in entriesToRemove)
				{
					var entry = _starredEntries.FirstOrDefault(e => e.Entity.EntryID == id);
					if (entry != null)
					{
						entry.IsStarred = false;
						_starredEntries.Remove(entry);
					}
				}
			}
		}

		public void AddStarredEntries(int[] entryIds)
		{
			lock (_starredEntries)
			{
				var newEntries = _starredEntries.Select(entry => entry.Entity.EntryID);
				var entriesToAdd = entryIds.Except(newEntries).ToArray();
				foreach (var entryId in entriesToAdd)
				{
					// Looks up in the active repository's cache, creating a placeholder entry if
					// needed.
					var entry = GetEntry(entryId);
					_starredEntries.Add(entry);
					entry.IsStarred = true;
				}
			}
		}

		/// <summary>
		/// Ids that are not currently starred are ignored.
		/// </summary>
		public void RemoveStarredEntries(int[] entryIds)
		{
			lock (_starredEntries)
			{
				foreach (var id in entryIds)
				{
					var entry = _starredEntries.FirstOrDefault(e => e.Entity.EntryID == id);
					if (entry != null)
					{
						entry.IsStarred = false;
						_starredEntries.Remove(entry);
					}
				}
			}
		}

		private void HandleLogout(LogoutMessage message)
		{
			// A logout caused by switching forms server leaves every cache and the starred list
			// untouched.
			if (message.IsSwitchingFormsServer) { return; }
			// Clear only the cache belonging to the logged-out repo
			if (message.RepoId != null &&
				_perRepoCaches.ContainsKey(message.RepoId))
			{
				// Only the entries are cleared; the dictionary object stays registered and is
				// reused if that repository is used again.
				_perRepoCaches[message.RepoId].Clear();
			}
			// Reset the local reference so subsequent lookups start fresh for
			// whichever repo is active after the logout.
			_currentEntryCache = null;
			_starredEntries.Clear();
		}
	}
}
