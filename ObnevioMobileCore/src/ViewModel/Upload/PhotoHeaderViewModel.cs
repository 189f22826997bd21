using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using MvvmCross.Navigation;

namespace Obnevio.Mobile.Core.ViewModel.Upload
{
    /// <summary>
    /// Holds information to display a view of a single photo. Unlike its parent class, this class can be used with the properties to display the photo as a header.
    /// </summary>
    public class PhotoHeaderViewModel : PhotoViewModel
    {
        /// <summary>
        /// Header state is plain storage and raises no change notification.
        /// </summary>
        public bool IsHeader { get; set; }

        public bool IsHeaderSelected { get; set; }

        public string HeaderName { get; set; }

        /// <summary>
        /// Passes the photo on so selection tracking and date ordering work the same as for
        /// ordinary photos.
        /// </summary>
        public PhotoHeaderViewModel(Photo photo) :
            base(photo)
        {

        }

        public PhotoHeaderViewModel(IMvxNavigationService navService = null) :
            base(navService)
        {

        }
    }
}
