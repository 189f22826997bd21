/*
 * PDF helper contract: build a PDF from image paths paired with orientations, stamp signatures
 * into an existing PDF, and test whether a PDF opens with a given password, from a stream or from
 * a path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;

namespace Obnevio.Mobile.Core.Util
{
    public interface IPdfUtil
    {
        /// <summary>
        /// Compression defaults to None, and progress reporting and cancellation are optional, so a
        /// caller can pass just the name and images.
        /// </summary>
        Task<string> ConvertImagesToPdf(string fileName, IList<Tuple<string, ImageOrientation>> images, Compression compression = Compression.None,
            IProgress<float> progress = null, CancellationToken cancellationToken = default);
        Task BurnSignatures(string pdfFullPath, string pdfPassword, IList<Signature> signatures);
        bool PDFPasswordCheck(Stream stream, string password = null);
        bool PDFPasswordCheck(string path, string password = null);
    }
}
