using Obnevio.Mobile.Core.Model.BusinessLayer;

namespace Obnevio.Mobile.Core.Operation
{
    public partial class OfflineSaveOperation
    {
        /// <summary>
        /// Makes one entry available offline. Saving raises no warning about out-of-sync offline
        /// content, so doNotWarnWhenOOSIsModified has nothing to suppress.
        /// </summary>
        public static OfflineSaveOperation OfflineSave(Entry entry, bool doNotWarnWhenOOSIsModified, bool manualAddToQueue = false)
        {
            return OfflineSave(entry, manualAddToQueue: manualAddToQueue);
        }
    }
}
