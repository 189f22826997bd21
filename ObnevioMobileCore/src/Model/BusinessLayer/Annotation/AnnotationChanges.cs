using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Annotation
{
    /// <summary>
    /// The annotation changes of one page of a document, as they are saved to the repository.
    /// </summary>
    public class AnnotationChanges
    {
        public string AnnRepository { get; set; }

        public string AnnDocID { get; set; }

        public long AnnPageID { get; set; }

        public List<AnnotationChangeInfo> AnnChanges { get; set; }
    }
}
