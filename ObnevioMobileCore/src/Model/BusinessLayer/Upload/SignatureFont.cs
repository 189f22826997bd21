/*
 * None is 0 and the default, leaving the four named fonts at 1 to 4.
 */
namespace Obnevio.Mobile.Core.Model.BusinessLayer.Upload
{
    public enum SignatureFont
    {
        None,

        AlexBrush,

        Dashley,

        Graziano,

        Kristi
    }
}
