/*
 * Past-date buckets numbered downward, from Today at 99 to Older at 93.
 */
namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    public enum PastDateType
    {
        Today = 99,
        Yesterday = 98,
        ThisWeek = 97,
        LastWeek = 96,
        ThisMonth = 95,
        LastMonth = 94,
        Older = 93,
    }
}
