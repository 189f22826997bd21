/*
 * Records an entry kept for offline use: repository and entry ids, serialized info, a local file
 * path with its checksum, and timestamps and flags. Entity is an object view that is not stored.
 */
using System;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.Plugin.File;
using SQLite;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    public class OfflineEntry : IEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        
        public int EntryId { get; set; }

        public int ParentEntryId { get; set; }

        public bool NotRoot { get; set; }

        public OfflineEntryType Type { get; set; }

        public string RepositoryId { get; set; }

        public string EntryInfo { get; set; }

        public string OfflineFileCheckSum { get; set; }

        public string OfflineFilePath { get; set; }

        [Ignore]
        public bool OfflineModified
        {
            get
            {
                // Without both a path and a stored checksum, the copy counts as unmodified.
                if (string.IsNullOrEmpty(OfflineFilePath) || string.IsNullOrEmpty(OfflineFileCheckSum))
                {
                    return false;
                }

                var fileStore = Mvx.IoCProvider.Resolve<IMvxFileStore>();
                // On every read, the stored path is turned into a native path and its checksum is
                // recomputed through IFileSystemUtil. A different value means the file no longer
                // matches the stored checksum.
                var nativePath = fileStore.NativePath(OfflineFilePath);
                return !string.IsNullOrEmpty(OfflineFileCheckSum) && OfflineFileCheckSum != Mvx.IoCProvider.Resolve<IFileSystemUtil>().GetCheckSum(nativePath);
            }
        }

        [Ignore]
        public EntryEntity Entity { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime EdocModifyTime { get; set; }

        public string ETag { get; set; }

        public bool Removed { get; set; }

        public string AllPagesText { get; set; }

        public OfflineEntry()
        {
        }

        public OfflineEntry(string repositoryId, int entryId)
        {
            RepositoryId = repositoryId;
            EntryId = entryId;
            CreateTime = DateTime.UtcNow;
            // Id is computed from repositoryId and entryId joined without a separator, so "R" and
            // 42 give "R42". CreateTime is set to the current UTC time.
            Id = Mvx.IoCProvider.Resolve<IDeviceUtil>().ProduceHashCode(string.Format("{0}{1}", repositoryId, entryId));
        }
    }
}
