/*
 * Wraps an array of AnnotationInfo objects in a single settable property.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;

namespace Obnevio.Mobile.Core.Network
{
    public class AllAnnotationInfoList
    {
        public AnnotationInfo[] Annotations { get; set; }
    }
}
