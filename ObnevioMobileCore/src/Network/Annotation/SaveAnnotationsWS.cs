/*
 * Sends annotation changes for one page of a given document version, with repository, page number
 * and page id, to SaveAnnotations and reads a boolean reply.
 */
namespace Obnevio.Mobile.Core.Network.Annotation
{
	public class SaveAnnotationRequest
	{
		public string repository;
		public int documentId;
		public int versionNum;
		public int pageNum;
		public Model.BusinessLayer.Annotation.AnnotationChanges[] annchanges;
		public string pageId;
	}
    [RelativePath("WebAccessMobile/WebAccessMobileService/Annotation.ashx/SaveAnnotations")]
    [RwsHandlerIdAttribute(1048600)]
    public class SaveAnnotationsWS : JsonWebService<SaveAnnotationRequest, bool>
	{
	}
}
