/*
 * Fetches an annotation bitmap from BitmapAnnotation.aspx, passing request fields as query
 * parameters.
 */
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Annotation
{
	[RelativePath("WebAccessMobile/BitmapAnnotation.aspx")]
	public class GetBitmapImageWS : JsonWebService<GetBitmapImageRequest>
	{
		public override Dictionary<string, object> GetQueryParameters()
		{
			// Any base parameters are kept, or an empty dictionary is used; the indexer overwrites
			// same-named keys, and Version and isCommon are not sent.
			var qs = base.GetQueryParameters() ?? new Dictionary<string, object>();

			qs["r"] = RequestData.RepoName;
			qs["i"] = RequestData.AnnotationId;
			qs["d"] = RequestData.DocumentId;
			qs["pid"] = RequestData.PageId;
			qs["ro"] = RequestData.Rotation;

			return qs;
		}
	}
}
