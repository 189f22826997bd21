namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers
{
    /// <summary>
    /// How a number field is searched. The pickers cast the selected index to this enum, so the
    /// values run 0, 1, 2 in declaration order.
    /// </summary>
    public enum NumberFieldSearchOption
    {
        Exactly,
        GreaterThan,
        LessThan,
        Between
    }
}
