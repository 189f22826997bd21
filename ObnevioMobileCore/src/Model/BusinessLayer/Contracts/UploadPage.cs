/*
 * Stores one page of an upload as a SQLite row: its file location, orientation, rotation and retry
 * count. It also carries image-processing inputs and results that exist only in memory. The key
 * comes from the upload id and page number, so each page of an upload has one row.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Service;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using SQLite;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    public class UploadPage : IEntity, IImageProcessingRequest
    {
        /// <summary>
        /// The parameterless constructor leaves Id at zero until it is assigned.
        /// </summary>
        public UploadPage()
        {
        }

        /// <summary>
        /// The Id hashes the upload id and page number joined with a separator, so upload 1 page
        /// 23 and upload 12 page 3 hash different strings.
        /// </summary>
        public UploadPage(int uploadId, int pageNum)
        {
            UploadID = uploadId;
            PageNum = pageNum;
            Id = Mvx.IoCProvider.Resolve<IDeviceUtil>().ProduceHashCode(string.Format("{0}_{1}", UploadID, PageNum));
        }

        [PrimaryKey]
        public int Id { get; set; }
        public int UploadID { get; set; }
        public int PageNum { get; set; }
        public bool IsFromGallery { get; set; }
        public int GalleryPhotoId { get; set; }
        public string FileName { get; set; }
        public string FileLocation { get; set; }
        public string BurnedSignatureFileLocation { get; set; }
        public ImageOrientation Orientation { get; set; }
        public double Degrees { get; set; }
        public int RetryCount { get; set; }
        public int ImageNumber { get; set; }
        public string ContentType { get; set; }

        /// <summary>
        /// The ignored members below are not stored, so they are empty again whenever a page is
        /// reloaded from the database.
        /// </summary>
        [Ignore]
        public ImageProcessingOption ProcessingOption { get; set; }
        [Ignore]
        public byte[] Data { get; set; }
        [Ignore]
        public bool NeedDetectCroppingPoints { get; set; }
        [Ignore]
        public int[] DetectedCroppingPoints { get; set; }
        [Ignore]
        public IList<System.Tuple<int, int>> CroppingPoints { get; set; }
    }
}
