/*
 * Supplies a CultureInfo from the implementing platform.
 */
namespace Obnevio.Mobile.Core.Util
{
    public interface ICultureInfoUtil
    {
        System.Globalization.CultureInfo GetCultureInfo();
    }
}
