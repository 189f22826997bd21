using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using SQLite;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline
{
    /// <summary>
    /// A page image of an image file kept for offline use; FileId is the file it belongs to and
    /// PageNumber its place in that file.
    /// </summary>
    public class ImageEntity : IEntity
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [Indexed]
        public int FileId { get; set; }

        public int PageNumber { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Content type of the image.
        /// </summary>
        public string Type { get; set; }

        public string FullPath { get; set; }

        public ImageOrientation Orientation { get; set; }

        public string Latitude { get; set; }

        public string Longitude { get; set; }
    }
}
