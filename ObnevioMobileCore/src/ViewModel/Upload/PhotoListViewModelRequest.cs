using Obnevio.Mobile.Core.Model;
using System.Linq;

namespace Obnevio.Mobile.Core.ViewModel.Upload
{
    /// <summary>
    /// Contains information to pass into a View Model from a calling View Model.
    /// </summary>
    public class PhotoListViewModelRequest : NewDocumentViewModelRequest
    {
        /// <summary>
        /// Album whose photos the list shows.
        /// </summary>
        public int AlbumId { get; set; }

        /// <summary>
        /// Number of photos already selected when the list opens.
        /// </summary>
        public int SelectedPhotoCount { get; set; }

        public PhotoListViewModelRequest() { }

        /// <summary>
        /// Copies the shared new-document request data into the photo list request.
        /// </summary>
        public PhotoListViewModelRequest(NewDocumentViewModelRequest request) : base(request) { }
    }
}
