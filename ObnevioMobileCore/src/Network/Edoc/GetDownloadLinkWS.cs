namespace Obnevio.Mobile.Core.Network.Edoc
{
    /// <summary>
    /// Returns the link the exported file of a token is downloaded from.
    /// </summary>
    [RelativePath("Export/GetDownloadLink")]
    public class GetDownloadLinkWS : JsonWebService<TokenParameter, string>
    {
        public override bool IsRwsApiCall { get { return true; } }
    }
}
