namespace Obnevio.Mobile.Core.Network.Edoc
{
    /// <summary>
    /// Starts an export through the RWS API; the reply is the export token that
    /// GetExportStatusWS polls and GetDownloadLinkWS turns into a link.
    /// </summary>
    [RelativePath("Export/ExportEntry")]
    public class ExportEntryWS : JsonWebService<ExportEntryRequest, string>
    {
        public override bool IsRwsApiCall { get { return true; } }
    }
}
