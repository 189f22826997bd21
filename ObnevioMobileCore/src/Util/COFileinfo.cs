namespace Obnevio.Mobile.Core.Util
{
    /// <summary>
    /// Where a checked-out document was saved, so that a later check-in can offer the same file.
    /// </summary>
    public class COFileinfo
    {
        /// <summary>
        /// The entry id of the checked-out document.
        /// </summary>
        public int ID { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }

        public string ContentType { get; set; }
    }
}
