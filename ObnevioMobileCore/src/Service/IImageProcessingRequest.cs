using System;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;

namespace Obnevio.Mobile.Core.Service
{
    /// <summary>
    /// Describes one image and the edits to apply to it: rotation, processing mode and a crop quad.
    /// </summary>
    public interface IImageProcessingRequest
    {
        /// <summary>
        /// Gets or sets the file location.
        /// </summary>
        /// <value>
        /// The file location.
        /// </value>
        string FileLocation { get; set; }

        /// <summary>
        /// Gets or sets the orientation.
        /// </summary>
        /// <value>
        /// The orientation. 
        /// </value>
        ImageOrientation Orientation { get; set; }

        /// <summary>
        /// Gets or sets the degrees.
        /// </summary>
        /// <value>
        /// The degrees.
        /// </value>
        double Degrees { get; set; }

        /// <summary>
        /// Gets or sets the processing option.
        /// </summary>
        /// <value>
        /// The processing option.
        /// </value>
        ImageProcessingOption ProcessingOption { get; set; }

        /// <summary>
        /// Gets or sets the cropping points.
        /// </summary>
        /// <value>
        /// The cropping points. The array is of length 8, pair of int. X1, Y1, x2, y2, x3, y3, x4,y4. 
        /// </value>
        IList<Tuple<int, int>> CroppingPoints { get; set; }

        /// <summary>
        /// Raw image bytes, held alongside FileLocation.
        /// </summary>
        byte[] Data { get; set; }
    }
}
