/*
 * Read-only view of an offline item: three name strings plus entry and folder flags.
 */
namespace Obnevio.Mobile.Core.Util
{
    public interface IOfflineEntity
    {
        string FirstName { get; }
        string SecondName { get; }
        string ThirdName { get; }
        bool IsEntry { get; }
        bool IsFolder { get; }
    }
}
