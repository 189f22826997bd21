/*
 * Stores one named detail value per offline entry. The static fields supply key names, and the Id
 * is computed from the entry id and the key.
 */
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using SQLite;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    public class OfflineEntryDetail : IEntity
    {
        public static string EdocInfoKey = "EdocInfo";

        public static string DocumentInfoKey = "DocumentInfo";

        public static string ImageDimensionKey = "ImageDimension";

        public static string MetadataKey = "Metadata";

        public OfflineEntryDetail()
        {
        }

        public OfflineEntryDetail(int offlineEntryId, string detailKey)
        {
            OfflineEntryId = offlineEntryId;
            DetailKey = detailKey;
            // The entry id and key are joined without a separator before hashing, so 7 and
            // "Metadata" give "7Metadata". IDeviceUtil must be registered in the MvvmCross
            // container.
            Id = Mvx.IoCProvider.Resolve<IDeviceUtil>().ProduceHashCode(string.Format("{0}{1}", offlineEntryId, detailKey));
        }

        [PrimaryKey]
        public int Id { get; set; }

        public int OfflineEntryId { get; set; }

        public string DetailKey { get; set; }

        public string DetailValue { get; set; }
    }
}
