using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;

namespace Obnevio.Mobile.Core.Network
{
    /// <summary>
    /// Holds the annotations of one page returned by the server.
    /// </summary>
    public class AnnotationInfoList
    {
        public AnnotationInfo[] Annotations { get; set; }
    }
}
