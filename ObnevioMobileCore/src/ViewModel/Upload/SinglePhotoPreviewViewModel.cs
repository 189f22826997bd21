/*
 * Carries a gallery photo ID into a preview screen. Navigation hands a request to Prepare, which
 * stores it. Initialize runs base initialization and then OldInit, which copies the ID into
 * PhotoId. The parameterless Prepare override is empty, so whatever the base Prepare does is
 * skipped for this screen.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using System;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Network;
using Newtonsoft.Json;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.ViewModel.Listing;
using MvvmCross;
using Obnevio.Mobile.Core.ViewModel;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Core.ViewModel.Upload
{
    public class SinglePhotoPreviewViewModelRequest 
    {
        public int GalleryPhotoId { get; set; }
    }

    public class SinglePhotoPreviewViewModel : PhotoPickerViewModel, IMvxViewModel<SinglePhotoPreviewViewModelRequest>
    {
        SinglePhotoPreviewViewModelRequest _request;

        public SinglePhotoPreviewViewModel(IMvxNavigationService navService = null) : base(navService) {
        }

        public int PhotoId { get; set; }

        public override void Prepare()
        {
        }

        public void Prepare(SinglePhotoPreviewViewModelRequest request)
        {
            _request = request;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            OldInit(_request);
        }

        public void OldInit(SinglePhotoPreviewViewModelRequest request)
        {
           // The ID is read from the field set by Prepare, not from the argument, so Prepare must
           // have received a non-null request before this runs.
           PhotoId = _request.GalleryPhotoId;
        }
    }
}
