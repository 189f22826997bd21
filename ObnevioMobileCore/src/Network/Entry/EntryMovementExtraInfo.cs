/*
 * Plain data holder for the outcome of moving entries: target location IDs and names, failed entry
 * names, IDs and messages, a success flag and long-operation counters, with no logic.
 */
namespace Obnevio.Mobile.Core.Network.Entry
{
    internal class EntryMovementExtraInfo
    {
        public string Time { get; set; }

        public int SmallestRowNum { get; set; }

        public int[] TgtLocIDs{ get; set; }

        public string[] TgtLocNames { get; set; }

        public string[] FailedEntryNames { get; set; }

        public int[] FailedEntryIDs { get; set; }

        public string[] FailedMessages { get; set; }

        public bool Success { get; set; }

        public int ActiveLongOp { get; set; }

        public int LongOpsNum { get; set; }
    }
}
