/*
 * Describes one gallery photo with its file, location and orientation data, plus a selection flag.
 * Setting IsSelected raises the refresh notification inherited from UpdatableObject, while
 * ChangeSelectionSecretly changes the same flag without raising it.
 */
using System;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Gallery
{
    public class Photo : UpdatableObject
    {
        private bool _isSelected = false;
        public int Id { get; set; }
        public int AlbumId { get; set; }
        public string Name { get; set; }
        public string ContentType { get; set; }
        public ulong Size { get; set; }
        public DateTime Date { get; set; }
        public string Thumbnail { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public int Degrees { get; set; }
        public ImageOrientation Orientation { get; set; }

        /// <summary>
        /// Sets the flag without calling OnRefreshed, so no refresh is raised for this change.
        /// </summary>
        public void ChangeSelectionSecretly(bool select)
        {
            _isSelected = select;
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            // Every assignment raises OnRefreshed, even when the value is unchanged.
            set
            {
                _isSelected = value;
                OnRefreshed();
            }
        }

      
    }
}
