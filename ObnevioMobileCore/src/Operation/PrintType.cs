namespace Obnevio.Mobile.Core.Operation
{
    /// <summary>
    /// What a print job exports, sent to the print service as its int type: the page images as
    /// TIFF, the page text, or the document as PDF. The entry listing's share actions use the same
    /// codes (TIFF 0, text 1, PDF 2).
    /// </summary>
    public enum PrintType
    {
        TIFF = 0,
        Text = 1,
        PDF = 2
    }
}
