using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Upload
{
    /*
    [
      {
        "DocumentId": 12345,
        "Orientation": 1,
        "AutoCrop": 0,
        "ColorConversion": 0,
        "GenerateText": 0,
        "Compression": 1
      },
      property filedata
    ]
    */
    public class ImportAppendImageRequest
    {
        /// <summary>
        /// Target document that the uploaded page image is appended to.
        /// </summary>
        public int DocumentId { get; set; }
        public ImageOrientation Orientation { get; set; }
        public AutoCrop AutoCrop { get; set; }
        public ColorConversion ColorConversion { get; set; }
        public int GenerateText { get; set; }
        public Compression Compression { get; set; }
        /// <summary>
        /// Marks the send as a repeat of an earlier try.
        /// </summary>
        public bool IsRetry { get; set; }
        public List<FileUploadRequestEntry> Files { get; set; }

        /// <summary>
        /// PageNumber and ImagePath describe the page being appended; Files holds the upload
        /// entries.
        /// </summary>
        public int PageNumber { get; set; }

        public string ImagePath { get; set; }
    }

    /*
     [
      {
        "ErrMsg": "",
        "FolderId": 12345,
        "HasImage": true,
        "HasText": false,
        "Id": 1593487,
        "Success": true,
        "SendingSize": 1
      }
    ]
     */
    /// <summary>
    /// fodler id != 0 && success = true && id !=0 can be used to tell all the informatin needed to checkout document         
    /// </summary>
    public class ImportAppendImageResponse
    {
        /// <summary>
        /// ErrMsg explains a failure when Success is false.
        /// </summary>
        public string ErrMsg { get; set; }

        public int FolderId { get; set; }
        public bool HasImage { get; set; }
        public bool HasText { get; set; }
        public int Id { get; set; }
        public bool Success { get; set; }

        /// <summary>
        /// Nullable because the server may leave the field out.
        /// </summary>
        public int? SendingSize { get; set; }
    }
}
