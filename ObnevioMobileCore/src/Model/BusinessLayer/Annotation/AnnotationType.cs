namespace Obnevio.Mobile.Core.Model.BusinessLayer.Annotation
{
    /// <summary>
    /// Kind of an annotation. The first values follow the repository's annotation types; the later
    /// names are the ones the Android views use for the same drawings.
    /// </summary>
    public enum AnnotationType
    {
        None,
        Highlight,
        Redaction,
        Strikeout,
        Underline,
        Note,
        Attachment,
        TextBox,
        Bitmap,
        Line,
        Rectangle,
        Polyline,
        FreeHand,
        Callout,
        Stamp,
        Ellipse,
        Polygon,
        Text,
        Arrow,
        Cross,
        Pencil,
        Freehand,
        Hilite,
        HollowRedaction,
        FakeRedaction,
        Strikethrough,
        Highlighter,
        FreehandLine,
        FreehandHighlighter,
        Ink,
        Link,
        TextStamp,
        UriWithBookmarks,
        ATT,
        BMP,
        CAL,
        ELL,
        HTM,
        LIN,
        LNK,
        MRK,
        POL,
        RDX,
        REC,
        STK,
        STP,
        TXT
    }
}
