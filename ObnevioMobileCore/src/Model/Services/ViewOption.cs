/*
 * Implicit values 0 through 6 make Pages the default view.
 */
namespace Obnevio.Mobile.Core.Model.Services
{
    public enum ViewOption
    {
        Pages,
        Browse,
        Fields,
        Search,
        Edoc,
        NewRoot,
        Bp
    }
}
