namespace Obnevio.Mobile.Core.Network.Edoc
{
    /// <summary>
    /// Names an export by the token ExportEntryWS returned.
    /// </summary>
    public class TokenParameter
    {
        public string Token { get; set; }
    }
}
