/*
 * Identifies a stamp image by repository, stamp or annotation, page, document, color, rotation and
 * flags, and derives Id and repository from them.
 */
namespace Obnevio.Mobile.Core.Network.Annotation
{
	public class GetStampImageRequest
	{
		public string RepoName { get; set; }
		public string StampId { get; set; }
		public string Id
		{
			get
			{
				// Without a stamp id the annotation id is used; personal stamps get a P prefix, so
				// StampId 12 gives P12, or 12 when not personal.
				if (string.IsNullOrEmpty(StampId)) return AnnotationId.ToString();
				return string.Format(IsPersonal ? "P{0}" : "{0}", StampId);
			}
		}
		public string repository
		{
			get { return this.RepoName; }
		}
		public int AnnotationId { get; set; }
		public long PageId { get; set; }
		public int DocumentId { get; set; }
		public int Color { get; set; }
		public int Rotation { get; set; }
		public bool IsCommon { get; set; }
		public bool IsPersonal { get; set; }
		public int Version { get; set; }
	}
}
