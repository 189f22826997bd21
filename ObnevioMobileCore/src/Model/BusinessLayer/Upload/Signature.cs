/*
 * Holds one signature placed on a page: its drawing or text data, its rectangle, and the page size
 * and rotation. ApplyNewRectangle, RevertChanges and IsSaved work together as an edit-and-undo
 * cycle, where OriginalRectangle keeps the last saved rectangle until the signature is saved.
 * GetInitialRectanglesAsync computes starting rectangles, stacking the signatures centred on the
 * page and mapping them for the page rotation.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Upload
{
    /// <summary>
    /// Represents a simple signature with a page number,
    /// signature type, color choice, and data.
    /// </summary>
    public class Signature : UpdatableObject
    {
        private bool _isSelected;
        private bool _isSaved;

        /// <summary>
        /// Filled from local time when the object is created.
        /// </summary>
        public long CreationTicks { get; set; } = DateTime.Now.Ticks;
        /// <summary>
        /// Gets or sets the zero-based page number.
        /// </summary>
        public int PageNum { get; set; }
        public SignatureType Type { get; set; }
        public SignatureColor Color { get; set; }
        public SignatureFont Font { get; set; }
        public byte[] Data { get; set; }
        public string DataUrl { get; set; }
        public string Text { get; set; }

        /// <summary>
        /// Null when there is no unsaved edit; otherwise it holds the rectangle from before the
        /// first edit.
        /// </summary>
        public Rectangle OriginalRectangle { get; set; }

        public Rectangle Rectangle { get; set; }

        public int PageWidth { get; set; }

        public int PageHeight { get; set; }

        public float HeightWidthRatio { get; set; }

        public void ApplyNewRectangle(Rectangle rectangle)
        {
            // Only the first edit since the last save is recorded, so several edits in a row still
            // revert to the state before the first one.
            if (OriginalRectangle == null)
            {
                OriginalRectangle = Rectangle;
            }
            Rectangle = rectangle;
        }

        public void RevertChanges()
        {
            // With no recorded edit, the rectangle is left as it is.
            if (OriginalRectangle != null)
            {
                Rectangle = OriginalRectangle;
            }
        }

        public int Rotation { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public bool IsSaved
        {
            get { return _isSaved; }
            set
            {
                _isSaved = value;
                // Saving makes the current rectangle the new baseline; setting the flag to false
                // leaves OriginalRectangle unchanged.
                if (_isSaved)
                {
                    OriginalRectangle = null;
                }
                OnPropertyChanged(nameof(IsSaved));
            }
        }

        /// <summary>
        /// Gets the suggested rectangles for the list of provided signatures.
        /// </summary>
        /// <param name="signatures">The signatures used to calculate the
        /// rectangles.</param>
        /// <param name="imageWidth">The width of the image.</param>
        /// <param name="imageHeight">The height of the image.</param>
        /// <param name="rotation">The page rotation in degrees.</param>
        /// <returns>The list of suggested rectangle sizes.</returns>
        public static async Task<IList<Rectangle>> GetInitialRectanglesAsync(
            IList<Signature> signatures,
            float imageWidth, float imageHeight, int rotation)
        {
            // A null list returns null, while an empty list returns an empty list.
            if (signatures == null)
            {
                return null;
            }

            var rectangles = new List<Rectangle>();
            const float maxWidthRatio = 0.25f;
            var signatureCount = signatures.Count;

            if (signatureCount < 1)
            {
                return rectangles;
            }

            // Default sizes and positions.
            var rects = new List<Rectangle>();
            var totalHeight = 0f;
            foreach (var signature in signatures)
            {
                float width = 0f, height = 0f;
                var sizes = await Mvx.IoCProvider.Resolve<IImageProcessingUtil>().GetDefaultSignatureSize(signature);
                width = sizes.Item1;
                height = sizes.Item2;
                // Each default size is scaled to a quarter of the image width, keeping its aspect
                // ratio. With an 800-wide image and a 400x100 default, the ratio is 0.5, giving
                // 200x50 at x = 300.
                var ratio = (imageWidth * maxWidthRatio) / width;
                width = width * ratio;
                height = height * ratio;
                var rect = new Rectangle((imageWidth - width) / 2,
                    (imageHeight - height) / 2, width, height);
                totalHeight += rect.Height;
                rects.Add(rect);
            }

            // Adds a 16-unit gap between neighbours. Two 50-high signatures on a 1000-high image
            // give a total of 116, so the first top is 442 and the second is 508.
            totalHeight += 16f * (signatures.Count - 1);
            // Places the rectangles in the center
            var top = (imageHeight - totalHeight) / 2;
            foreach (var rect in rects)
            {
                var newRect = new Rectangle(rect.X, top, rect.Width, rect.Height);
                // For 90, 180 and 270 degrees, the rectangle is mapped into the rotated page and,
                // for 90 and 270, its width and height are swapped. Any other value, including
                // negative angles, leaves it unrotated.
                switch (rotation)
                {
                    case 90:
                        newRect = new Rectangle(
                            newRect.Top,
                            imageWidth - newRect.Right,
                            newRect.Height,
                            newRect.Width);
                        break;

                    case 180:
                        newRect = new Rectangle(
                            imageWidth - newRect.Right,
                            imageHeight - newRect.Bottom,
                            newRect.Width,
                            newRect.Height);
                        break;

                    case 270:
                        newRect = new Rectangle(
                            imageHeight - newRect.Bottom,
                            newRect.Left,
                            newRect.Height,
                            newRect.Width);
                        break;

                    default:
                        break;
                }
                // The next top advances by the unrotated height, matching the total used for
                // centring.
                top += rect.Height + 16f;
                // The result keeps the order of the input signatures.
                rectangles.Add(newRect);
            }

            return rectangles;
        }
    }
}
