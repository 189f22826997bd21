namespace Obnevio.Mobile.Core.Model.BusinessLayer.Annotation
{
    /// <summary>
    /// Details of an annotation kind whose opacity can be changed.
    /// </summary>
    public interface IAnnotationMoreInfoHasOpacity
    {
        int Opacity { get; set; }
    }
}
