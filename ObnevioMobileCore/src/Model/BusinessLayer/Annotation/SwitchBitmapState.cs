using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Network.Annotation;

using MvvmCross.Base;
using MvvmCross.Plugin.Messenger;


namespace Obnevio.Mobile.Core.Model.BusinessLayer.Annotation
{
    /// <summary>
    /// Contains all of the information necessary to perform 2 actions: (1) Download an annotation image from the server and (2) determine if a different request 
    /// is for the same underlying image.
    /// </summary>
    public class BitmapAnnotation
    {
        /// <summary>
        /// Annotation of bitmap
        /// </summary>
        public int AnnotationId { get; set; }

        /// <summary>
        /// Rotation of image
        /// </summary>
        public int Rotation { get; set; }

        /// <summary>
        /// Page of image
        /// </summary>
        public long PageId { get; set; }

        /// <summary>
        /// Document of image
        /// </summary>
        public int DocumentId { get; set; }

        /// <summary>
        /// Common image flag
        /// </summary>
        public bool IsCommon { get; set; }

        /// <summary>
        /// The FileCacheRequest for downloading the appropriate image from the server.
        /// </summary>
        public FileCacheRequest ImageRequest
        {
            get
            {
                // The key lists every field that names the image, so two requests for the same
                // repository, document, page, annotation and rotation share one cache entry.
                string fileUrl =  $"repo={RepoName}&docid={DocumentId}&pageid={PageId}&annoid={AnnotationId}&rotate={Rotation}";

                return new FileCacheRequest(AnnotationId, FileCacheType.Bitmap, fileUrl)
                {
                    HttpRequest = new GetBitmapImageWS()
                    {
                        RequestData = new GetBitmapImageRequest()
                        {
                            RepoName = RepoName,
                            AnnotationId = AnnotationId,
                            DocumentId = DocumentId,
                            PageId = PageId,
                            Rotation = Rotation,
                            isCommon = IsCommon
                        }
                    }
                };
            }
        }

        private string RepoName
        {
            // Resolved from the IoC container on each read, so the repository name follows the
            // current user settings rather than a value captured at construction.
            get { return MvvmCross.Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IUserSettingsManager>().RepoName; }
        }

        /// <summary>
        /// Returns the BitmapAnnotation object for a LF bitmap annotation info.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="pageRotation"></param>
        /// <returns></returns>
        public static BitmapAnnotation GetBitmap(AnnotationInfo info, int pageRotation = 0)
        {
            if (info == null)
            {
                return null;
            }

            var bitmapInfo = info.MoreInfoObject as BitmapAnnotationInfo;
            if (bitmapInfo == null)
            {
                return null;
            }

            return new BitmapAnnotation()
            {
                AnnotationId = info.ID,
                PageId = long.Parse(info.PageID),
                DocumentId = info.DocumentId,
                Rotation = (bitmapInfo.Rotation + pageRotation) % 360
            };
        }

        /// <summary>
        /// Determines if two nullable FileCacheRequests are requests for the same image.
        /// </summary>
        /// <param name="request1"></param>
        /// <param name="request2"></param>
        /// <returns></returns>
        public static bool IsSameImageRequest(FileCacheRequest request1, FileCacheRequest request2)
        {
            // Two null requests count as the same image, one null and one set do not.
            if (request1 == null && request2 == null)
            {
                return true;
            }
            if (request1 == null || request2 == null)
            {
                return false;
            }

            // Only GetBitmapImageWS requests are compared, as built by ImageRequest above.
            var getImageRequest1 = request1.HttpRequest as GetBitmapImageWS;
            var getImageRequest2 = request2.HttpRequest as GetBitmapImageWS;
            if (getImageRequest1 == null || getImageRequest2 == null)
            {
                return false;
            }

            // Only rotation is compared, not document, page or annotation, so callers must already
            // know both requests are for the same annotation.
            return getImageRequest1.RequestData.Rotation == getImageRequest2.RequestData.Rotation;
        }
    }

    /// <summary>
    /// Event args used when any entries of document annotation is refreshed
    /// </summary>
    public class DocumentAnnotationRefreshedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Type of object refreshed, such as Burn-On Switch
        /// </summary>
        public RefreshedObjectType RefreshedObject { get; set; }

        /// <summary>
        /// Type of refreshed object
        /// </summary>
        public enum RefreshedObjectType
        {
            /// <summary>
            /// Burn-on switch
            /// </summary>
            BurnOnSwitch,
            /// <summary>
            /// list of annotations
            /// </summary>
            AnnotationList
        };
    }
}
