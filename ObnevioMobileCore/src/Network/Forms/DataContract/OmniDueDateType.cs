/*
 * Due-date buckets in three numeric bands: past from 100 to 105, today onward from 201 to 204, and
 * None at 300.
 */
namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    public enum OmniDueDateType
    {
        //past
        Older = 100,
        LastMonth,
        EarlierThisMonth,
        LastWeek,
        EarlierThisWeek,
        Yesterday,

        //current & future
        Today = 201,
        Tomorrow,
        ThisWeek,
        Later,

        None = 300,
    }
}
