/*
 * Due-date buckets: OverDue to ThisWeek are 0–3, Later 98, None 99.
 */
namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    public enum FutureDateType
    {
        OverDue,
        Today,
        Tomorrow,
        ThisWeek,
        Later = 98,
        None
    }
}
