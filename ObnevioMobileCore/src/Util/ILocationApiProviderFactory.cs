/*
 * Factory that returns the ILocationApiProvider to use.
 */
namespace Obnevio.Mobile.Core.Util
{
    public interface ILocationApiProviderFactory
    {
        ILocationApiProvider GetLocationApiProvider();
    }
}
