namespace Obnevio.Mobile.Core.Model.BusinessLayer.Annotation
{
    /// <summary>
    /// Line pattern of a vector annotation; LinePattern maps each value to its dash pattern.
    /// </summary>
    public enum AnnotationLineStyle
    {
        Solid,
        Dashed1,
        Dashed2,
        Dashed3,
        Dashed4,
        Dashed5,
        Dashed6,
        Cloud1,
        Cloud2,
        Border
    }
}
