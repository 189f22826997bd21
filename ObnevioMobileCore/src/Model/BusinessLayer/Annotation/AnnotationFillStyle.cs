namespace Obnevio.Mobile.Core.Model.BusinessLayer.Annotation
{
    /// <summary>
    /// How the inside of a shape annotation is filled.
    /// </summary>
    public enum AnnotationFillStyle
    {
        None,
        Solid
    }
}
