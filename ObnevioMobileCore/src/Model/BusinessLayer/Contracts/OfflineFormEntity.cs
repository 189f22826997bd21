/*
 * Offline copy of a business process form. Stored columns keep the server URL, the ids and the
 * JSON of the process, form and signature; properties marked Ignore hold the deserialized objects,
 * the instance list and the display text. Expired and UpdateInstanceCount post their work to the
 * MvvmCross main-thread dispatcher, which must be registered first. The draft and task subclasses
 * override DisplayName.
 */
using System;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Util;

using MvvmCross;
using MvvmCross.Base;
using Newtonsoft.Json;
using SQLite;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    public class OfflineFormEntity : UpdatableObject, IEntity
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string FormsServerUrl { get; set; }

        public int BusinessProcessId { get; set; }

        public string BusinessProcessData { get; set; }

        /// <summary>
        /// This class does not fill it from BusinessProcessData. Form and JsonForm are likewise
        /// separate.
        /// </summary>
        [Ignore]
        public BusinessProcessDC BusinessProcess { get; set; }

        public int FormId { get; set; }

        public string JsonForm { get; set; }

        [Ignore]
        public FormDC Form { get; set; }

        public string SignatureData { get; set; }

        /// <summary>
        /// Rebuilt from SignatureData on every read, so edits to the returned object are lost
        /// unless assigned back. A null SignatureData reads as no signature.
        /// </summary>
        [Ignore]
        public SignatureDC Signature
        {
            get => SignatureData == null ? null : JsonConvert.DeserializeObject<SignatureDC>(SignatureData);
            // Assigning null stores the text "null", which the getter reads back as a null
            // signature.
            set => SignatureData = JsonConvert.SerializeObject(value);
        }

        public DateTime CreateTime { get; set; }

        private bool _expired = false;
        public bool Expired
        {
            get
            {
                return _expired;
            }
            set
            {
                _expired = value;
                // Notifications for Expired and DisplayName are posted to the main thread, and
                // they are sent even when the value is unchanged. DisplayName is included because
                // it depends on Expired.
                var dispatcher = Mvx.IoCProvider.Resolve<IMvxMainThreadDispatcher>();

                dispatcher.RequestMainThreadAction(() =>
                {
                    OnPropertyChanged("Expired");
                    OnPropertyChanged("DisplayName");
                });
            }
        }

        public bool Hidden { get; set; }

        [Ignore]
        public string CreateTimeString
        {
            get
            {
                // MinValue means CreateTime was never set, as after either constructor here, and
                // it shows as an empty string.
                if (CreateTime == DateTime.MinValue)
                {
                    return string.Empty;
                }
                string dateString = CreateTime.ToLocalTime().GetTimeSpanString();
                return string.Format(Resources.Strings.UI_DOWNLOADED_FORMATTER, dateString);
            }
        }

        public string Location { get; set; }

        public OfflineFormEntity()
        {
        }

        public OfflineFormEntity(string formsServerUrl, int bpId)
        {
            FormsServerUrl = formsServerUrl;
            BusinessProcessId = bpId;
            Id = Guid.NewGuid().GetHashCode();
        }

        /// <summary>
        /// Starts empty, so reading Count is safe. The list is not stored, so rows read back from
        /// the table also start empty.
        /// </summary>
        [Ignore]
        public List<FormInstanceEntity> Instances { get; set; } = new List<FormInstanceEntity>();

        private int _instanceCount = 0;
        [Ignore]
        public int InstanceCount
        {
            get
            {
                return _instanceCount;
            }
            set
            {
                _instanceCount = value;
                OnPropertyChanged("InstanceCount");
                OnPropertyChanged("InstanceCountString");
            }
        }

        [Ignore]
        public string InstanceCountString
        {
            get
            {
                return "";
            }
        }

        [Ignore]
        public virtual string DisplayName
        {
            get
            {
                // A null BusinessProcess leaves only the suffix. Name "Leave" with Expired gives
                // "Leave" plus UI_OFFLINE_FORM_EXPIRED; no process and not expired gives "".
                return BusinessProcess?.Name + (Expired ? Resources.Strings.UI_OFFLINE_FORM_EXPIRED : "");
            }
        }

        public void UpdateInstanceCount()
        {
            var dispatcher = Mvx.IoCProvider.Resolve<IMvxMainThreadDispatcher>();
            // Instances.Count is read only when the posted action runs on the main thread, so
            // changes made to the list before then are counted.
            dispatcher.RequestMainThreadAction(() =>
            {
                InstanceCount = Instances.Count;
            });
        }

        public string ModernFormLoadApiResponse { get; set; }
    }
}
