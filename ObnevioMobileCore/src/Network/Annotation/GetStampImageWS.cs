/*
 * Fetches a stamp image from StampImage.aspx, sending the request's fields as short query
 * parameters.
 */
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Annotation
{
	[RelativePath("WebAccessMobile/StampImage.aspx")]
	public class GetStampImageWS : JsonWebService<GetStampImageRequest>
	{
		public override Dictionary<string, object> GetQueryParameters()
		{
			var qs = base.GetQueryParameters() ?? new Dictionary<string, object>();

			qs["r"] = RequestData.RepoName;
			// Same rule as GetStampImageRequest.Id: the stamp id, P-prefixed when personal, else
			// the annotation id, which annId always carries too.
			qs["i"] = !string.IsNullOrEmpty(RequestData.StampId)
				? string.Format(RequestData.IsPersonal ? "P{0}" : "{0}", RequestData.StampId)
				: RequestData.AnnotationId.ToString();
			qs["annId"] = RequestData.AnnotationId;
			qs["d"] = RequestData.DocumentId;
			qs["pid"] = RequestData.PageId;
			qs["color"] = RequestData.Color;
			qs["ro"] = RequestData.Rotation;
			qs["c"] = RequestData.IsCommon;
			return qs;
		}
	}
}
