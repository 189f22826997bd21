/*
 * Sends a page's annotation change records, with repository and document id, to the annotation
 * handler's RegisterChanges endpoint and reads a boolean reply.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;

namespace Obnevio.Mobile.Core.Network.Annotation
{
	public class RegisterChangesRequest
	{
		public string repository;
		public int documentId;
		public AnnotationChangeInfo[] changes;
		public string pageId;
	}
    [RelativePath("WebAccessMobile/WebAccessMobileService/Annotation.ashx/RegisterChanges")]
    [RwsHandlerIdAttribute(1048581)]
    public class RegisterChangesWS : JsonWebService<RegisterChangesRequest, bool>
	{
	}
}
