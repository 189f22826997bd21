/*
 * Asks the server whether images and text are generated; the same two flags also come back in
 * ImportContextResponse.
 */
namespace Obnevio.Mobile.Core.Network.Upload
{
    public class GetGenerationParameterResponse
    {
        public bool GenerateImages { get; set; }
        public bool GenerateTexts { get; set; }
    }

    [RelativePath(@"WebAccessMobile/WebAccessMobileService/Document.ashx/GetGenerationParameter")]
    class GetGenerationParameterWS : JsonWebService<EmptyRequest, GetGenerationParameterResponse>
    {

    }
}
