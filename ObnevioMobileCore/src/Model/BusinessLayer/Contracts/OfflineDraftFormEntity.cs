/*
 * Offline form record built from a server draft. The whole DraftDC is saved as JSON in DraftData,
 * while Draft is not stored and must be assigned by callers before DisplayName is read.
 */
using System;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Newtonsoft.Json;
using SQLite;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    public class OfflineDraftFormEntity : OfflineFormEntity
    {
        public OfflineDraftFormEntity()
        {
        }

        public OfflineDraftFormEntity(string formsServerUrl, DraftDC dc)
        {
            FormsServerUrl = formsServerUrl;
            DraftId = dc.Id;
            DraftData = JsonConvert.SerializeObject(dc);
            BusinessProcessId = dc.BusinessProcessId;
            // The key is random, taken from a fresh Guid's hash. Draft stays null here.
            Id = Guid.NewGuid().GetHashCode();
        }

        public string DraftData { get; set; }

        public int DraftId { get; set; }

        [Ignore]
        public DraftDC Draft { get; set; }

        [Ignore]
        public DraftFormInstanceEntity DraftFormInstance
        {
            get
            {
                // Returns a value only when Instances holds exactly one item and it is a
                // DraftFormInstanceEntity. Zero items, several items or another type give null.
                if (Instances.Count == 1 && Instances[0] is DraftFormInstanceEntity)
                {
                    return Instances[0] as DraftFormInstanceEntity;
                }
                return null;
            }
        }

        [Ignore]
        public override string DisplayName
        {
            get
            {
                // A named draft gets the outdated suffix when Expired. An unnamed one falls back
                // to the business process name without any suffix, or "" when that name is null
                // too.
                if(!String.IsNullOrEmpty(Draft.DraftName))
                {
                    return Draft.DraftName + (Expired ? Resources.Strings.UI_OFFLINE_TASK_OUTDATED : "");
                }
                else
                {
                    return Draft.BusinessProcessName ?? "";
                }
                
            }
        }
    }
}
