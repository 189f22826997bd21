namespace Obnevio.Mobile.Core.ViewModel.Document
{
    /// <summary>
    /// What a new text block annotation covers: its kind, the selected text range in the page
    /// text (end exclusive) and its color.
    /// </summary>
    public class TextViewNewBlockInfo
    {
        public BlockType Type { get; set; }

        public int StartPos { get; set; }

        public int EndPos { get; set; }

        public int Color { get; set; }
    }
}
