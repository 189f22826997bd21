/*
 * Implicit values 0 to 2 make Image the default signature kind.
 */
namespace Obnevio.Mobile.Core.Model.BusinessLayer.Upload
{
    public enum SignatureType
    {
        Image,
        Text,
        Date
    }
}
