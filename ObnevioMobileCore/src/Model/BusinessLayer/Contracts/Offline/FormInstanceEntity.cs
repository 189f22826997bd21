using System;
using System.Collections.Generic;
using MvvmCross;
using Newtonsoft.Json;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Util;
using SQLite;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline
{
    /// <summary>
    /// A form filled in offline (an instance of an offline form), waiting to be submitted: the
    /// posted form data, the form's HTML to restore it, and the attached files, stored as JSON
    /// (FileList) and read into Files. Its status follows from what it holds: Uploading while a
    /// submission runs, Error when the last submission failed (ErrorMessage), ReadyToSubmit when
    /// the form validated, Draft otherwise.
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
            /// <summary>
            /// Id of the file on the forms server once uploaded.
            /// </summary>
            public long FileId { get; set; }

            public string Filename { get; set; }

            public string ContentType { get; set; }

            public long FileSize { get; set; }

            /// <summary>
            /// Where the file is kept on the device.
            /// </summary>
            public string LocalLocation { get; set; }

            /// <summary>
            /// The form field the file belongs to ("File_" and the field id) and its origin.
            /// </summary>
            public string Field { get; set; }

            public string Org { get; set; }

            /// <summary>
            /// The placeholder standing for the file in the form data until it is uploaded.
            /// </summary>
            public string CacheParam { get; set; }

            public bool Uploaded { get; set; }
        }

        private string _displayName;
        private OfflineFormEntity _offlineForm;

        [PrimaryKey]
        public int Id { get; set; }

        /// <summary>
        /// Id of the offline form this is an instance of.
        /// </summary>
        [Indexed]
        public int OfflineFormId { get; set; }

        /// <summary>
        /// The offline form this is an instance of, looked up by OfflineFormId unless one was set.
        /// </summary>
        [Ignore]
        public OfflineFormEntity OfflineForm
        {
            get
            {
                if (_offlineForm == null && OfflineFormId != 0 && Mvx.IoCProvider.CanResolve<IOfflineFormManager>())
                {
                    return Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineForm(OfflineFormId);
                }
                return _offlineForm;
            }
            set { _offlineForm = value; }
        }

        /// <summary>
        /// The form data as posted (an encoded query string).
        /// </summary>
        public string Data { get; set; }

        /// <summary>
        /// The inner HTML of the form, to restore what was typed.
        /// </summary>
        public string FormInnerHtml { get; set; }

        public bool IsModernForm { get; set; }

        public string ModernFormInfo { get; set; }

        /// <summary>
        /// The submit action chosen in the form ("Submit" unless another button was used).
        /// </summary>
        public string Action { get; set; }

        /// <summary>
        /// Whether the form passed its validation when it was saved.
        /// </summary>
        public bool Validated { get; set; }

        /// <summary>
        /// Why the last submission failed; empty when it did not.
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// True while a submission of the instance runs; not stored.
        /// </summary>
        [Ignore]
        public bool Uploading { get; set; }

        [Ignore]
        public Status CurrentStatus
        {
            get
            {
                if (Uploading)
                {
                    return Status.Uploading;
                }
                if (!string.IsNullOrEmpty(ErrorMessage))
                {
                    return Status.Error;
                }
                return Validated ? Status.ReadyToSubmit : Status.Draft;
            }
        }

        [Ignore]
        public bool IsDefaultStatus => CurrentStatus == Status.ReadyToSubmit;

        [Ignore]
        public bool IsDraftStatus => CurrentStatus == Status.Draft;

        [Ignore]
        public bool IsErrorStatus => CurrentStatus == Status.Error;

        [Ignore]
        public bool IsUploadingStatus => CurrentStatus == Status.Uploading;

        /// <summary>
        /// True when the offline form the instance belongs to has expired.
        /// </summary>
        [Ignore]
        public bool IsExpired => OfflineForm?.Expired ?? false;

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

        /// <summary>
        /// The instance's own name (a draft's name), or else the name of its offline form.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (_displayName != null)
                {
                    return _displayName;
                }
                try
                {
                    return OfflineForm?.DisplayName;
                }
                catch (NullReferenceException)
                {
                    // A task form without its worker resume has no name yet.
                    return null;
                }
            }
            set { _displayName = value; }
        }

        /// <summary>
        /// When the instance was last changed, as shown under its name.
        /// </summary>
        [Ignore]
        public string DetailText
        {
            get { return (LastModified ?? CreateDate).ToLocalTime().GetTimeSpanString(); }
        }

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
        /// Tells the listings showing the instance that its name changed.
        /// </summary>
        public void RaiseDisplayNameChanged()
        {
            OnPropertyChanged("DisplayName", true);
        }

        /// <summary>
        /// Tells the listings showing the instance that it was removed.
        /// </summary>
        public void FireRemoved()
        {
            OnRefreshed(new InstanceRemovedEventArgs { RemovedInstance = this });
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
            return instance;
        }
    }
}
