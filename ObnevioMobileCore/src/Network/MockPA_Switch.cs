/*
 * A two-value switch: USE_MOCK is 0 and USE_PA is 1.
 */
namespace Obnevio.Mobile.Core.Network
{
    public enum MockPA_Switch
    {
        USE_MOCK,
        USE_PA
    };
}
