/*
 * Declares a single parameterless Initialize method and nothing else.
 */
namespace Obnevio.Mobile.Core.Util
{
    public interface INetworkUtil
    {
        void Initialize();
    }
}
