namespace Obnevio.Mobile.Core.Operation
{
    /// <summary>
    /// What a print job exports, sent to the print service as its int type: the page text, the
    /// page images as TIFF (the document view passes 1 for its text mode and 2 otherwise), or the
    /// document as PDF.
    /// </summary>
    public enum PrintType
    {
        Text = 1,
        TIFF = 2,
        PDF = 3
    }
}
