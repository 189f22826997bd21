using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using MvvmCross.Navigation;
using System;
using System.Linq.Expressions;

namespace Obnevio.Mobile.Core.ViewModel.Upload
{
    /// <summary>
    /// Holds information  to display a view of a single photo.
    /// </summary>
    public class PhotoViewModel : BaseViewModel, IComparable<PhotoViewModel>
    {
        // Stores whether this is selected or not.
        public bool IsSelected
        {
            get
            {
                // With no photo this reads false and the setter only raises the change
                // notification.
                return Photo != null && Photo.IsSelected;
            }
            set
            {
                if (Photo != null)
                {
                    Photo.IsSelected = value;
                }

                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        // Stores a reference to the actual photo it belongs to.
        public Photo Photo { get; private set; }

        // Creates a new instance with the Photo member being set to photo.
        public PhotoViewModel(Photo photo)
        {
            Photo = photo;
            if (Photo != null)
            {
                // Subscribed here and removed in Dispose, so a refreshed photo re-notifies the
                // selection state.
                Photo.Refreshed += OnPhotoRefreshed;
            }
        }

        /// <summary>
        /// Leaves Photo null; IsSelected then stays false and CompareTo returns 0.
        /// </summary>
        public PhotoViewModel(IMvxNavigationService navService = null) : base(navService)
        {
        }

        public override void Dispose()
        {
            base.Dispose();
            if (Photo != null)
            {
                Photo.Refreshed -= OnPhotoRefreshed;
            }
        }

        // The comparing is currently based on Photo's date field.
        public int CompareTo(PhotoViewModel other)
        {
            // Orders by photo date. Only this instance's Photo is null-checked; other and its
            // Photo must be set.
            return Photo == null ? 0 : Photo.Date.CompareTo(other.Photo.Date);
        }

        private void OnPhotoRefreshed(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => IsSelected);
        }
    }
}
