/*
 * Binds EndPrintRequest and EndPrintResponse to the EndPrint relative path through the
 * RelativePath attribute, with all behaviour inherited from JsonWebService.
 */
using Obnevio.Mobile.Core.Network.Rest;
using Obnevio.Mobile.Core.Model;
using HtmlAgilityPack;


namespace Obnevio.Mobile.Core.Network.Print
{
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Print.ashx/EndPrint")]
    public class EndPrintWS : JsonWebService<EndPrintRequest, EndPrintResponse>
    {
    }
}
