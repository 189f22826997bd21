namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers
{
    /// <summary>
    /// Unit of a search distance; SearchDistance.ToMeter converts from it.
    /// </summary>
    public enum DistanceUnit
    {
        Meter,
        Kilometer,
        Mile
    }
}
