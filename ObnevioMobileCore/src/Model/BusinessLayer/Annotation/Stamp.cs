using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Network.Annotation;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Annotation
{
    /// <summary>
    /// A rubber stamp: one the user can pick from the repository's stamps, or the stamp of a stamp
    /// annotation on a page. ImageRequest downloads its picture through the file cache; two
    /// stamps with the same id, annotation, page, color and rotation share one cached picture.
    /// </summary>
    public class Stamp
    {
        public string StampId { get; set; }

        public string StampName { get; set; }

        /// <summary>
        /// Whether the stamp belongs to the user's personal collection.
        /// </summary>
        public bool IsPersonal { get; set; }

        public bool IsCommon { get; set; }

        /// <summary>
        /// Color of a recent color stamp (R, G, B as one int).
        /// </summary>
        public int Color { get; set; }

        public int AnnotationId { get; set; }

        public long PageId { get; set; }

        public int DocumentId { get; set; }

        public int Rotation { get; set; }

        public FileCacheRequest ImageRequest
        {
            get
            {
                string key = $"repo={RepoName}&stamp={StampId}&personal={IsPersonal}&docid={DocumentId}&pageid={PageId}&annoid={AnnotationId}&color={Color}&rotate={Rotation}";

                return new FileCacheRequest(AnnotationId, FileCacheType.Stamp, key)
                {
                    HttpRequest = new GetStampImageWS()
                    {
                        RequestData = new GetStampImageRequest()
                        {
                            RepoName = RepoName,
                            StampId = StampId,
                            IsPersonal = IsPersonal,
                            IsCommon = IsCommon,
                            AnnotationId = AnnotationId,
                            DocumentId = DocumentId,
                            PageId = PageId,
                            Color = Color,
                            Rotation = Rotation
                        }
                    }
                };
            }
        }

        private string RepoName
        {
            get { return MvvmCross.Mvx.IoCProvider.Resolve<Managers.Interfaces.IUserSettingsManager>().RepoName; }
        }

        /// <summary>
        /// A stamp from the repository's stamp listing.
        /// </summary>
        public static Stamp FromGridItem(StampGridItem item)
        {
            if (item == null)
            {
                return null;
            }
            return new Stamp
            {
                StampId = item.StampID.ToString(),
                StampName = item.StampName,
                IsPersonal = !item.IsPublic,
                IsCommon = item.IsPublic,
                Color = (item as ColorStampGridItem)?.Color ?? 0
            };
        }

        /// <summary>
        /// The stamp of a stamp annotation, turned by the page's rotation; null when the
        /// annotation is not a stamp.
        /// </summary>
        public static Stamp GetStamp(AnnotationInfo info, int pageRotation = 0)
        {
            var stampInfo = info?.MoreInfoObject as StampAnnotationInfo;
            if (stampInfo == null)
            {
                return null;
            }

            return new Stamp
            {
                StampId = stampInfo.StampID,
                StampName = stampInfo.StampName,
                IsPersonal = stampInfo.IsPersonal,
                IsCommon = stampInfo.IsCommon,
                Color = stampInfo.Color,
                AnnotationId = info.ID,
                PageId = long.Parse(info.PageID),
                DocumentId = info.DocumentId,
                Rotation = (stampInfo.Rotation + pageRotation) % 360
            };
        }
    }
}
