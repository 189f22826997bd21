namespace Obnevio.Mobile.Core.Network.Forms
{
    /// <summary>
    /// One file of an attachment answer, as GetDataWS serializes it into the entry's value.
    /// </summary>
    public class AttachmentEntry
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
