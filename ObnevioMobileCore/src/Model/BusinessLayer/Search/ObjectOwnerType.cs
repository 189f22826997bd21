/*
 * Starts at 1, so default(ObjectOwnerType), which is 0, matches no named owner.
 */
namespace Obnevio.Mobile.Core.Model.BusinessLayer.Search
{
    public enum ObjectOwnerType
    {
        CURRENT_USER = 1,
        EVERYONE = 2,
        GROUP = 3,
    }
}
