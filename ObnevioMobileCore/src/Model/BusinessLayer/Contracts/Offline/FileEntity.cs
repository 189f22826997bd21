using System;
using SQLite;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline
{
    /// <summary>
    /// A file entry for offline mode. EntryID always mirrors Id.
    /// </summary>
    public class FileEntity : IBaseEntryEntity, IEntity
    {
        // since entry id is not auto generated now (according to server), let's keep both the same until further change
        [PrimaryKey]
        public int Id { get; set; }

        #region IBaseEntryEntity implenmentation
        public int ParentId { get; set; }
        
        [Ignore]
        public int EntryID
        {
            get
            {
                return Id;
            }
            set
            {
                // no curr purpose of this is in offline mode, hence left as no-op
            }
        }

        public string Name { get; set; }

        public string FullName { get; set; }
        #endregion

        public string Extension { get; set; }

        public bool Exists { get; set; }

        public FileType Type { get; set; }

        public FileAttributes Attributes { get; set; }

        public DateTime CreationTime { get; set; }

        public DateTime CreationTimeUtc { get; set; }

        public DateTime LastAccessTime { get; set; }

        public DateTime LastAccessTimeUtc { get; set; }

        public DateTime LastWriteTime { get; set; }

        public DateTime LastWriteTimeUtc { get; set; }

        public string LastWriteTimeString { get; set; }
    }
}
