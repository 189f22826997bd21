/*
 * Implicit values 0 to 2 make Black the default color.
 */
namespace Obnevio.Mobile.Core.Model.BusinessLayer.Upload
{
    public enum SignatureColor
    {
        Black,
        Blue,
        Red
    }
}
