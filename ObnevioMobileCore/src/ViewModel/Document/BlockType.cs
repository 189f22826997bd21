namespace Obnevio.Mobile.Core.ViewModel.Document
{
    /// <summary>
    /// Kind of text block annotation made from a selection in the text view.
    /// </summary>
    public enum BlockType
    {
        Highlight,
        Redaction,
        Strikeout,
        Underline
    }
}
