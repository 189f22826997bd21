namespace Obnevio.Mobile.Core.Model.BusinessLayer.Annotation
{
    /// <summary>
    /// Shape of a rectangle annotation's box.
    /// </summary>
    public enum AnnotationBoxStyle
    {
        Rectangle,
        RoundedRectangle,
        Ellipse,
        Rounded,
        Oval,
        RoundedOval
    }
}
