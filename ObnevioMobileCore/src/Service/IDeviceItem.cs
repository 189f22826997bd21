/*
 * A device entry exposing a read-only identifier and name.
 */
namespace Obnevio.Mobile.Core.Service
{
    public interface IDeviceItem
    {
        string Id { get; }
        string Name { get; }
    }
}
