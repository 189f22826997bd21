namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers
{
    /// <summary>
    /// Unit of a relative date search (the past or coming N units). The pickers cast the selected
    /// index to this enum, so the values run 0, 1, 2 in declaration order.
    /// </summary>
    public enum DateFieldSearchUnit
    {
        Days,
        Weeks,
        Months,
        Years
    }
}
