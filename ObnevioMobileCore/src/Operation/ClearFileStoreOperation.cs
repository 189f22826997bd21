/*
 * Clears cached and stored files on a background operation while keeping the files still needed
 * locally. ClearFileStore builds the operation, stores the caller's reserve list and queues it.
 * Start then runs on the queue's task in three steps: it prunes the file cache by entry type,
 * clears external e-documents if that store is registered, and deletes files in each device folder
 * marked for clearing. Reserve entries are compared with cache local paths and secure-store native
 * paths, so callers pass paths in those forms.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using static MvvmCross.Mvx;
using System;
using System.Linq;

namespace Obnevio.Mobile.Core.Operation
{
    /// <summary>
    /// Gives this type its own queue that runs one clear at a time, apart from the shared default
    /// queue.
    /// </summary>
    [ConcurrentOperation.BuildOwnQueue(1)]
    public class ClearFileStoreOperation : ConcurrentOperation
    {
        private string[] _filesToReserve;

        public static ClearFileStoreOperation ClearFileStore(string[] filesToReserve = null)
        {
            var op = new ClearFileStoreOperation();
            // The reserve list belongs to this operation and is set before the operation is queued.
            // A later ClearFileStore call keeps its own list and does not change this one.
            op._filesToReserve = filesToReserve;
            op.AddToDefaultQueue();
            return op;
        }

        protected override void Start()
        {
            try
            {
                // clear file cache
                IoCProvider.Resolve<IFileCacheManager>().RemoveFilesWithPredicate((req) =>
                {
                    // Returns true for entries to delete. Check-out, upload and all offline types
                    // are kept, and an Edoc entry is kept only when its local path is in the
                    // reserve list, so a null list removes every Edoc entry.
                    return req.Type != FileCacheType.CheckOut &&
                           req.Type != FileCacheType.Upload &&
                           req.Type != FileCacheType.OfflineEdoc &&
                           req.Type != FileCacheType.OfflineFormAttachment &&
                           req.Type != FileCacheType.OfflineForm &&
                           req.Type != FileCacheType.OfflineTask &&
                        !(req.Type == FileCacheType.Edoc && _filesToReserve != null && _filesToReserve.Contains(IoCProvider.Resolve<IFileCacheManager>().GetLocalPath(req)));
                },true);

                if (IoCProvider.TryResolve<IExternalFileStore>(out var manager))
                {
                    manager.ClearExternalEdocs();
                }

                IDeviceUtil du = IoCProvider.Resolve<IDeviceUtil>();
                ISecureFileStore sfs = IoCProvider.Resolve<ISecureFileStore>();
                foreach (string dir in du.FoldersNeedToClear)
                {
                    if (sfs.FolderExists(dir))
                    {
                        var files = sfs.GetFilesIn(dir);

                        foreach (string file in files)
                        {
                            // A null reserve list deletes every file in the folder.
                            if (_filesToReserve == null || !_filesToReserve.Contains(sfs.NativePath(file)))
                            {
                                sfs.DeleteFile(file);
                            }
                        }
                    }
                }
            }
            finally
            {
                // Set in finally so the queue slot is released and completion is raised even when
                // a store call throws.
                IsDone = true;
            }
        }
    }
}
