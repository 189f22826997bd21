/*
 * Identifies an annotation bitmap by repository, annotation, document, page, rotation and version;
 * both bitmap services take it as their request.
 */
namespace Obnevio.Mobile.Core.Network.Annotation
{
	public class GetBitmapImageRequest
	{
		public string RepoName { get; set; }
		public int AnnotationId { get; set; }
		public long PageId { get; set; }
		public int DocumentId { get; set; }
		public int Rotation { get; set; }
		public int Version { get; set; }
		public bool isCommon { get; set; }
	}
}
