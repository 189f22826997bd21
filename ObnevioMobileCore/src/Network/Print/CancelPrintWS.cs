/*
 * Binds CancelPrintRequest and CancelPrintResponse to the same EndPrint relative path that
 * EndPrintWS uses, and adds no members of its own.
 */
using Obnevio.Mobile.Core.Network.Rest;
using Obnevio.Mobile.Core.Model;
using HtmlAgilityPack;


namespace Obnevio.Mobile.Core.Network.Print
{
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Print.ashx/EndPrint")]
    public class CancelPrintWS : JsonWebService<CancelPrintRequest, CancelPrintResponse>
    {
    }
}
