using System;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Service;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Gallery
{
    /// <summary>
    /// A one-off request to process an image that is not a page of a document (a camera frame,
    /// for example): the image is Data, or the file at FileLocation when Data is null.
    /// </summary>
    public class ImageProcessingRequest : IImageProcessingRequest
    {
        public string FileLocation { get; set; }

        public ImageOrientation Orientation { get; set; }

        public double Degrees { get; set; }

        public ImageProcessingOption ProcessingOption { get; set; }

        public IList<Tuple<int, int>> CroppingPoints { get; set; }

        public byte[] Data { get; set; }
    }
}
