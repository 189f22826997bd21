namespace Obnevio.Mobile.Core.Model.BusinessLayer.Annotation
{
    /// <summary>
    /// Details of an annotation kind that carries text (sticky note, text box, callout).
    /// </summary>
    public interface IAnnotationMoreInfoHasText
    {
        string Text { get; set; }
    }
}
