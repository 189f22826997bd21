/*
 * Thin wrappers that pair a Tile or a Stamp with the image request it exposes, so views can bind
 * to that request through the view model.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;

namespace Obnevio.Mobile.Core.ViewModel.Document
{
    public class TileViewModel
    {
        public FileCacheRequest ImageRequest
        {
            get
            {
                return TileProperty.ImageRequest;
            }
        }

        /// <summary>
        /// Set apart from the Tile's own size: DocumentPageViewModel stores the clipped edge size
        /// here, while the Tile keeps the full tile size.
        /// </summary>
        public float Width { get; set; }

        public float Height { get; set; }

        public Tile TileProperty { get; set; }

        public TileViewModel(Tile tile)
        {
            TileProperty = tile;
        }
    }

    public class StampViewModel
    {
        public FileCacheRequest ImageRequest
        {
            get
            {
                return StampProperty.ImageRequest;
            }
        }

        public Stamp StampProperty { get; set; }

        public StampViewModel(Stamp stamp)
        {
            StampProperty = stamp;
        }
    }
}
