namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// The value of one field in the form data a modern form posts back ({"data": "…"}).
    /// </summary>
    public class FieldDataElement
    {
        public string Data { get; set; }
    }
}
