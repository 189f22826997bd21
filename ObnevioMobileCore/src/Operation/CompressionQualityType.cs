namespace Obnevio.Mobile.Core.Operation
{
    /// <summary>
    /// The PDF compression choices offered before printing or sharing a document: high
    /// compression prints at quality 50, medium at 75, and no compression at 100.
    /// </summary>
    public enum CompressionQualityType
    {
        NoCompression,
        Medium,
        High
    }
}
