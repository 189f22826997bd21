/*
 * Navigation parameters for a photo preview: the photo list request's data plus the id of the
 * photo shown.
 */
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;

namespace Obnevio.Mobile.Core.ViewModel.Upload
{
    public class PhotoPreviewViewModelRequest : PhotoListViewModelRequest
    {
        public int PhotoId { get; set; }

        public PhotoPreviewViewModelRequest()
        {

        }

        public PhotoPreviewViewModelRequest(PhotoListViewModelRequest request) : base(request)
        {
            // The album id is assigned again after the base copy constructor has run.
            AlbumId = request.AlbumId;
        }
    }

}
