/*
 * MvvmCross location watcher with an awaitable query for the current location.
 */
using MvvmCross.Plugin.Location;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Util
{
    public interface IAsyncLocationWatcher : IMvxLocationWatcher
    {
        Task<MvxGeoLocation> GetCurrentLocationAsync();
    }
}
