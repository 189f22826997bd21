namespace Obnevio.Mobile.Core.Model.BusinessLayer.Annotation
{
    /// <summary>
    /// How the begin or end of a line annotation is drawn.
    /// </summary>
    public enum AnnotationLineEnding
    {
        None,
        Open,
        Closed,
        OpenArrow,
        ClosedArrow,
        OpenClosed,
        ClosedOpen,
        OpenReversed,
        Round,
        Square,
        Diamond
    }
}
