using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline
{
    /// <summary>
    /// A form filled in offline (an instance of an offline form), waiting to be submitted. The
    /// attached files are stored as JSON (FileList) and read into Files.
    /// </summary>
    public class FormInstanceEntity : UpdatableObject, IEntity
    {
        /// <summary>
        /// Where the instance is on its way to the server.
        /// </summary>
        public enum Status
        {
            Draft,
            ReadyToSubmit,
            Uploading,
            Error
        }

        /// <summary>
        /// A file attached to the instance.
        /// </summary>
        public class FileInfo
        {
        }

        [PrimaryKey]
        public int Id { get; set; }

        /// <summary>
        /// Id of the offline form this is an instance of.
        /// </summary>
        [Indexed]
        public int OfflineFormId { get; set; }

        [Ignore]
        public OfflineFormEntity OfflineForm { get; set; }

        public Status CurrentStatus { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime? LastModified { get; set; }

        public int? DraftId { get; set; }

        public string FormUserSid { get; set; }

        public DateTime? LastSyncDateOffline { get; set; }

        public DateTime? LastSyncDateOnline { get; set; }

        /// <summary>
        /// Folder the instance's form data and files are kept in.
        /// </summary>
        public string Location { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// Files as JSON; see Files and StoreFileList.
        /// </summary>
        public string FileList { get; set; }

        [Ignore]
        public List<FileInfo> Files { get; set; } = new List<FileInfo>();

        /// <summary>
        /// Writes Files into FileList so that they are stored with the row.
        /// </summary>
        public void StoreFileList()
        {
            FileList = JsonConvert.SerializeObject(Files ?? new List<FileInfo>());
        }

        /// <summary>
        /// Reads FileList back into Files.
        /// </summary>
        public void LoadFileList()
        {
            Files = string.IsNullOrEmpty(FileList)
                ? new List<FileInfo>()
                : JsonConvert.DeserializeObject<List<FileInfo>>(FileList) ?? new List<FileInfo>();
        }

        /// <summary>
        /// A new instance of the offline form with the given id, with a random key and the
        /// current time as creation date.
        /// </summary>
        public static FormInstanceEntity Create(int offlineFormId)
        {
            return Init(new FormInstanceEntity(), offlineFormId);
        }

        protected static T Init<T>(T instance, int offlineFormId) where T : FormInstanceEntity
        {
            instance.Id = Guid.NewGuid().GetHashCode();
            instance.OfflineFormId = offlineFormId;
            instance.CreateDate = DateTime.UtcNow;
            instance.LastModified = instance.CreateDate;
            instance.CurrentStatus = Status.Draft;
            return instance;
        }
    }
}
