/*
 * Keeps decoded images of type T in memory, keyed by FileCacheRequest, on top of an
 * IFileCacheManager that supplies the file paths. On a request, a cached image is returned through
 * the callback on the main thread. A request already in flight just gains another callback, and a
 * new request is registered and passed to the file cache manager. When a file arrives, it is
 * decoded through IImageCacheUtil and stored, the waiting callbacks are invoked, and the least
 * recently accessed images are evicted until both limits hold. The two dictionaries are changed
 * only inside the lock helpers from LockableObject. Cancel, remove and rearrange calls are applied
 * both here and in the file cache manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross;
using MvvmCross.Plugin.File;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers
{
	public class ImageCacheManager<T> : LockableObject, Interfaces.IImageCacheManager<T>, Interfaces.IImageCacheManager
	{
		static ImageCacheManager<T> _instance;
		public static ImageCacheManager<T> Instance
		{
			// One instance per T, limited to 30 images and 4,000,000 bytes as measured by
			// IImageCacheUtil.GetSizeInBytes.
			get { return _instance ?? (_instance = new ImageCacheManager<T>(30, 4000000)); }
		}

		/// <summary>
		/// Requests waiting on the file cache manager, with their callbacks. A request stays here
		/// from its first miss until ProcessFilePathAsync or ProcessError takes it out, or until a
		/// cancel or remove drops it.
		/// </summary>
		readonly Dictionary<FileCacheRequest, List<CallbackPair>> _currentlyRequested = new Dictionary<FileCacheRequest, List<CallbackPair>>();
		readonly Dictionary<FileCacheRequest, ImageCacheEntry> _entryCache = new Dictionary<FileCacheRequest, ImageCacheEntry>();

		readonly int _maxInMemoryBytes;
		readonly int _maxInMemoryFiles;

		public ImageCacheManager(int maxInMemoryFiles, int maxInMemoryBytes)
		{
			_maxInMemoryFiles = maxInMemoryFiles;
			_maxInMemoryBytes = maxInMemoryBytes;
		}

		public void RequestImage(FileCacheRequest request, Action<T> success, Action<Error> error, bool clearPreviousRequests = true)
		{
			RunAsyncWithLock(() =>
			{
				ImageCacheEntry existingEntry;
				// A hit refreshes the access time that eviction sorts on.
				if (_entryCache.TryGetValue(request, out existingEntry))
				{
                    existingEntry.WhenLastAccessedUtc = DateTime.UtcNow;
                    DoCallback(existingEntry, success);
					return;
				}
				List<CallbackPair> asyncList;
				if (_currentlyRequested.TryGetValue(request, out asyncList))
				{
					// By default, a repeated request replaces the earlier callers' callbacks, so
					// only the latest caller is notified; the earlier ones get neither success nor
					// error.
					if (clearPreviousRequests)
					{
						asyncList.Clear();
					}
					asyncList.Add(new CallbackPair(success, error));
					return;
				}
				else
				{
					asyncList = new List<CallbackPair>() { new CallbackPair(success, error) };
					_currentlyRequested[request] = asyncList;
				}

				// Only the first caller for a request reaches the file cache manager; its result
				// is routed to ProcessFilePathAsync and its failure to ProcessError.
				var fileCacheManager = Mvx.IoCProvider.Resolve<Interfaces.IFileCacheManager>();
				fileCacheManager.RequestFile(
					request, 
					result => 
					{
						ProcessFilePathAsync(request, result.Path);
					}, 
					exception => 
					{
						ProcessError(request, exception);
					});
			});
		}

		/// <summary>
		/// Removes matching requests from the in-flight list (cancelling their HTTP requests), from
		/// the memory cache and from the file cache. Waiting callbacks are dropped without being
		/// invoked.
		/// </summary>
		public void RemoveImagesWithPredicate(System.Func<FileCacheRequest, bool> predicate)
		{
			RunAsyncWithLock(() =>
			{
				var requests = _currentlyRequested.Keys.Where(predicate).ToList();
				foreach (var request in requests)
				{
					if (request.HttpRequest != null)
					{
						request.HttpRequest.Cancel();
					}
					_currentlyRequested.Remove(request);
				}

				var cachedEntries = _entryCache.Keys.Where(predicate).ToList();

				foreach (var cacheEntry in cachedEntries)
				{
					_entryCache.Remove(cacheEntry);
				}

                var fileCacheManager = Mvx.IoCProvider.Resolve<Interfaces.IFileCacheManager>();
                fileCacheManager.RemoveFilesWithPredicate(predicate);
            });
		}

        /// <summary>
        /// The map goes from old to new page id, with -1 meaning the page is gone. A -1 drops
        /// matching memory entries and cancels matching in-flight requests without invoking their
        /// callbacks.
        /// </summary>
        public void RearrangePages(Dictionary<int, int> map, Func<FileCacheRequest, bool> filter)
		{
			RunAsyncWithLock(() =>
			{
                if (_entryCache.Count > 0)
                {
                    // All matched entries are removed before any is re-added, so with a map like
                    // {2:3, 3:4} a re-keyed entry cannot clash with a matched key that has not
                    // been moved yet.
                    var requests = _entryCache.Keys.Where((r) => filter.Invoke(r) && map.ContainsKey(r.PageId)).ToList();
                    var movedEntries = new List<KeyValuePair<FileCacheRequest, ImageCacheEntry>>();
                    foreach (var request in requests)
                    {
                        var entry = _entryCache[request];
                        _entryCache.Remove(request);

                        var newPageId = map[request.PageId];
                        if (newPageId != -1)
                        {
                            request.PageId = newPageId;

                            entry.Request = request;
                            movedEntries.Add(new KeyValuePair<FileCacheRequest, ImageCacheEntry>(request, entry));
                        }
                    }
                    foreach (var moved in movedEntries)
                    {
                        _entryCache[moved.Key] = moved.Value;
                    }
                }

                if (_currentlyRequested.Count > 0)
                {
                    var requests = _currentlyRequested.Keys.Where((r) => filter.Invoke(r) && map.ContainsKey(r.PageId)).ToList();
                    var movedRequests = new List<KeyValuePair<FileCacheRequest, List<CallbackPair>>>();
                    foreach (var request in requests)
                    {
                        var callbackPairs = _currentlyRequested[request];
                        _currentlyRequested.Remove(request);

                        var newPageId = map[request.PageId];
                        if (newPageId == -1)
                        {
                            if (request.HttpRequest != null)
                            {
                                request.HttpRequest.Cancel();
                            }
                        }
                        else
                        {
                            request.PageId = newPageId;
                            movedRequests.Add(new KeyValuePair<FileCacheRequest, List<CallbackPair>>(request, callbackPairs));
                        }
                    }
                    foreach (var moved in movedRequests)
                    {
                        _currentlyRequested[moved.Key] = moved.Value;
                    }
                }
            });

            // Called directly after the locked action is handed off, not inside it.
            var fileCacheManager = Mvx.IoCProvider.Resolve<Interfaces.IFileCacheManager>();
            fileCacheManager.RearrangePages(map, filter);
        }

		/// <summary>
		/// Waiting callbacks for the request are dropped without being invoked.
		/// </summary>
		public void CancelRequest(FileCacheRequest request)
		{
			RunAsyncWithLock(() =>
			{
				if (_currentlyRequested.ContainsKey(request))
				{
					if (request.HttpRequest != null)
					{
						request.HttpRequest.Cancel();
					}
					_currentlyRequested.Remove(request);
				}
			});

			var fileCacheManager = Mvx.IoCProvider.Resolve<Interfaces.IFileCacheManager>();
			fileCacheManager.CancelRequest(request);
		}

		public void CancelImagesWithPredicate(System.Func<FileCacheRequest, bool> predicate)
		{
			RunAsyncWithLock(() =>
			{
				var requests = _currentlyRequested.Keys.Where(predicate).ToList();
				foreach (var request in requests)
				{
					if (request.HttpRequest != null)
					{
						request.HttpRequest.Cancel();
					}
					_currentlyRequested.Remove(request);
				}
			});

            var fileCacheManager = Mvx.IoCProvider.Resolve<Interfaces.IFileCacheManager>();
			fileCacheManager.CancelRequestWithPredicate(predicate);
		}

        class MvxImageComparer : IComparer<ImageCacheEntry>
		{
			/// <summary>
			/// Sorts ascending by last access, so the least recently used entry comes first.
			/// </summary>
			public int Compare(ImageCacheEntry x, ImageCacheEntry y)
			{
				return x.WhenLastAccessedUtc.CompareTo(y.WhenLastAccessedUtc);
			}
		}

		void DoCallback(ImageCacheEntry entry, Action<T> success)
		{
			if (success != null && entry != null)
			{
				InvokeOnMainThread(() =>
				{
					success(entry.Image);
				}, true);
			}
		}

		void DoCallback(Error exception, Action<Error> error)
		{
			if (error != null)
			{
				InvokeOnMainThread(() =>
				{
					error(exception);
				}, true);
			}
		}

		/// <summary>
		/// Callbacks are taken out under the lock, then invoked in the second action. If the
		/// request was cancelled or already finished, none are called.
		/// </summary>
		void ProcessError(FileCacheRequest request, Error error)
		{
			List<CallbackPair> callbackPairs = null;

			RunSyncOrAsyncWithLock(() =>
			{
				if (!_currentlyRequested.ContainsKey(request))
				{
					return;
				}

				callbackPairs = _currentlyRequested[request];
				_currentlyRequested.Remove(request);
			},
			() =>
			{
				if (callbackPairs == null)
				{
					return;
				}

				foreach (var pair in callbackPairs)
				{
					DoCallback(error, pair.Error);
				}
			});
		}

		/// <summary>
		/// Decode failures are caught and sent down the error path; the decoded image is cached
		/// even when no caller is waiting any more.
		/// </summary>
		async void ProcessFilePathAsync(FileCacheRequest request, string filePath)
		{
			T image;
			try
			{
				var mvxFileStore = Mvx.IoCProvider.Resolve<IMvxFileStore>();
				var path = mvxFileStore.NativePath(filePath);
				var imageCacheUtil = Mvx.IoCProvider.Resolve<Util.IImageCacheUtil<T>>();
				image = await imageCacheUtil.GetRawImageAsync(path);
			}
			catch (Exception ex)
			{
				ProcessError(request, new Error(ex));
				return;
			}
      
			var entry = new ImageCacheEntry(request, image);

			List<CallbackPair> callbackPairs = null;
			RunSyncOrAsyncWithLock(() =>
			{
				if (_entryCache.ContainsKey(request))
				{
					_entryCache[request] = entry;
				}
				else
				{
					_entryCache.Add(request, entry);
				}

				if (!_currentlyRequested.ContainsKey(request))
				{
					return; // one-off case, nobody cared about image this time now            
				}
				callbackPairs = _currentlyRequested[request];
				_currentlyRequested.Remove(request);
			}, () =>
			{
				if (callbackPairs != null)
				{
					foreach (var pair in callbackPairs)
					{
						DoCallback(entry, pair.Success);
					}
				}
				// Runs after every successful load, so the limits are enforced only when an image
				// is added.
				ReduceSizeIfNecessary();
			});
		}

        class ImageCacheEntry
		{
			public ImageCacheEntry(FileCacheRequest request, T image)
			{
				Request = request;
				Image = image;
                WhenLastAccessedUtc = DateTime.UtcNow;
			}

			/// <summary>
			/// Kept so eviction can remove the entry from _entryCache by its key; RearrangePages
			/// updates it when the page id changes.
			/// </summary>
			public FileCacheRequest Request { get; set; }

			public T Image { get; private set; }

            public DateTime WhenLastAccessedUtc { get; set; } 
        }

        private class CallbackPair
		{
			public CallbackPair(Action<T> success, Action<Error> error)
			{
				Error = error;
				Success = success;
			}

			public Action<T> Success { get; private set; }

			public Action<Error> Error { get; private set; }
		}

		/// <summary>
		/// Evicts the least recently accessed entries until both the file count and the byte total
		/// fit. For example, 32 small images over a 30-file limit lose the two oldest.
		/// </summary>
		void ReduceSizeIfNecessary()
		{
			RunSyncOrAsyncWithLock(() =>
			{
				var totalBytes = _entryCache.Values.Sum(x => Mvx.IoCProvider.Resolve<Util.IImageCacheUtil<T>>().GetSizeInBytes(x.Image));
				var totalFiles = _entryCache.Values.Count;

				if (totalFiles <= _maxInMemoryFiles && totalBytes <= _maxInMemoryBytes)
				{
					return;
				}

				var sortableList = _entryCache.Values.ToList();
				if (sortableList == null || sortableList.Count == 0)
				{
					return;
				}
				sortableList.Sort(new MvxImageComparer());

				while ((totalFiles > _maxInMemoryFiles) || (totalBytes > _maxInMemoryBytes))
				{
					var item = sortableList[0];
					sortableList.RemoveAt(0);
					totalBytes -= Mvx.IoCProvider.Resolve<Util.IImageCacheUtil<T>>().GetSizeInBytes(item.Image);
					totalFiles--;
					_entryCache.Remove(item.Request);
				}
			}, null);
		}
	}
}
