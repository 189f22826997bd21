using System;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Document
{
    /// <summary>
    /// One page's stored details. PageNumber is one-based, and the image sizes are in pixels before
    /// any resolution or rotation adjustment is applied.
    /// </summary>
    public class PageInfo : UpdatableObject
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the documnet entry GetId.
        /// </summary>
        /// <value>The ID of the entry.</value>
        public int EntryId { get; set; }

        /// <summary>
        /// Gets or sets the flags.
        /// </summary>
        /// <value>The flags.</value>
        public int Flags { get; set; }

        /// <summary>
        /// Gets or sets the has image.
        /// </summary>
        /// <value>The has image.</value>
        public bool HasImage { get; set; }

        /// <summary>
        /// Gets or sets the has text.
        /// </summary>
        /// <value>The has text.</value>
        public bool HasText { get; set; }

        /// <summary>
        /// Gets or sets the has thumbnail.
        /// </summary>
        /// <value>The has thumbnail.</value>
        public bool HasThumbnail { get; set; }

        /// <summary>
        /// Gets or sets the has word locations.
        /// </summary>
        /// <value>The has word locations.</value>
        public bool HasWordLocations { get; set; }

        /// <summary>
        /// Gets or sets the size of the image data.
        /// </summary>
        /// <value>The size of the image data.</value>
        public int ImageDataSize { get; set; }

        /// <summary>
        /// Gets or sets the image depth.
        /// </summary>
        /// <value>The image depth.</value>
        public int ImageDepth { get; set; }

        /// <summary>
        /// Gets or sets the image E tag.
        /// </summary>
        /// <value>The image E tag.</value>
        public string ImageETag { get; set; }

        /// <summary>
        /// Gets or sets the image file path.
        /// </summary>
        /// <value>The image file path.</value>
        public string ImageFilePath { get; set; }

        /// <summary>
        /// Gets or sets the height of the image.
        /// </summary>
        /// <value>The height of the image.</value>
        public int ImageHeight { get; set; }

        /// <summary>
        /// Gets or sets the image rotation.
        /// </summary>
        /// <value>The image rotation.</value>
        public PageRotation ImageRotation { get; set; }

        /// <summary>
        /// Gets or sets the image rotation angle.
        /// </summary>
        /// <value>The image rotation angle.</value>
        public int ImageRotationAngle { get; set; }

        /// <summary>
        /// Gets or sets the width of the image.
        /// </summary>
        /// <value>The width of the image.</value>
        public int ImageWidth { get; set; }

        /// <summary>
        /// Gets or sets the resolution across the x axis.
        /// </summary>
        /// <value>The resolution across the x axis.</value>
        public int ImageXResolution { get; set; }

        /// <summary>
        /// Gets or sets the resolution across the Y axis.
        /// </summary>
        /// <value>The resolution across the Y axis.</value>
        public int ImageYResolution { get; set; }

        /// <summary>
        /// Gets or sets the is modified.
        /// </summary>
        /// <value>The is modified.</value>
        public bool IsModified { get; set; }

        /// <summary>
        /// Gets or sets the is new.
        /// </summary>
        /// <value>The is new.</value>
        public bool IsNew { get; set; }

        /// <summary>
        /// Gets or sets the is read only.
        /// </summary>
        /// <value>The is read only.</value>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Gets or sets the language.
        /// </summary>
        /// <value>The language.</value>
        public string Language { get; set; }

        /// <summary>
        /// Gets or sets the location file path.
        /// </summary>
        /// <value>The location file path.</value>
        public string LocationFilePath { get; set; }

        /// <summary>
        /// Gets or sets the size of the locations data.
        /// </summary>
        /// <value>The size of the locations data.</value>
        public int LocationsDataSize { get; set; }

        /// <summary>
        /// Gets or sets the page GetId.
        /// </summary>
        /// <value>The page GetId.</value>
        public long PageId { get; set; }

        /// <summary>
        /// Gets or sets the page number.
        /// </summary>
        /// <value>The page number.</value>
        public int PageNumber { get; set; }

        /// <summary>
        /// Gets or sets the size of the text data.
        /// </summary>
        /// <value>The size of the text data.</value>
        public int TextDataSize { get; set; }

        /// <summary>
        /// Gets or sets the text file path.
        /// </summary>
        /// <value>The text file path.</value>
        public string TextFilePath { get; set; }

        /// <summary>
        /// Gets or sets the size of the thumbnail data.
        /// </summary>
        /// <value>The size of the thumbnail data.</value>
        public int ThumbnailDataSize { get; set; }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>The version.</value>
        public int Version { get; set; }

        #endregion Public Properties
    }
}
