/*
 * Names one annotation, one of its properties, and that property's new value.
 */
namespace Obnevio.Mobile.Core.Model.BusinessLayer.Annotation
{
    public class AnnotationChangeInfo
    {
        public string AnnID { get; set; }
        public string AnnProperty { get; set; }
        public object AnnValue { get; set; }
    }
}
