/*
 * Exposes Latitude, Longtitude and a Description for a located item.
 */
namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public interface IHasGeoLocation
    {
        double Latitude { get; }
        double Longtitude { get; }
        string Description { get; }
    }
}
