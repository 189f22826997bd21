namespace Obnevio.Mobile.Core.Service
{
    /// <summary>
    /// A scanner found by the scanner service, listed by its Id and shown by its Name.
    /// </summary>
    public class ScannerItem : IDeviceItem
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
