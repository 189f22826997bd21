namespace Obnevio.Mobile.Core.Network.WOPI
{
    /// <summary>
    /// One action of the office host's discovery document: the file extension it handles.
    /// </summary>
    public class OfficeActionModel
    {
        public string Extension { get; set; }
    }
}
