using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Service;
using Obnevio.Mobile.Core.ViewModel.Forms;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Gallery
{
    /// <summary>
    /// The device's photo gallery and file pickers, as the platform offers them: albums and their
    /// photos, the photos selected for upload, and the bytes of photos and processed images at a
    /// given compression.
    /// </summary>
    public interface IGalleryProxy
    {
        List<Album> RetrieveAlbums();

        Album RetrieveAlbum(int albumId);

        /// <summary>
        /// The photos selected in an album (0 for all albums).
        /// </summary>
        List<Photo> GetSelectedPhotos(int albumId);

        /// <summary>
        /// Clears the selection of an album (0 for all albums); notify tells whether listeners
        /// hear of it.
        /// </summary>
        void ClearSelectedPhotos(int albumId, bool notify = true);

        byte[] RetrievePhotoBinary(int photoId, Compression compression = Compression.None);

        /// <summary>
        /// As above, with the compression stored as a number (an upload's Compression).
        /// </summary>
        byte[] RetrievePhotoBinary(int photoId, int compression);

        /// <summary>
        /// The bytes of the image file at path, rotated by degrees and compressed.
        /// </summary>
        Task<byte[]> RetrieveImageBinary(string path, Compression compression, double degrees);

        /// <summary>
        /// The bytes to upload for a page: processedImage when given (else the page's file),
        /// compressed.
        /// </summary>
        Task<byte[]> GetProcessedImageData(IImageProcessingRequest page, byte[] processedImage, Compression compression);

        /// <summary>
        /// As above, with the compression stored as a number (an upload's Compression).
        /// </summary>
        Task<byte[]> GetProcessedImageData(IImageProcessingRequest page, byte[] processedImage, int compression);

        /// <summary>
        /// Lets the user pick photos; allowMultiple false picks one.
        /// </summary>
        void ShowPhotoPicker(Action<List<NewDocumentImage>> imagesPicked, bool allowMultiple = true);

        void ShowFilePicker(FileUploadedToForms request, Action<FileUploadedToForms> filesPicked, Action<FileUploadedToForms> canceled);
    }
}
