/*
 * Builds and edits PDFs on Android with iTextSharp. One method stitches stored images into a new
 * temporary PDF, one page per image. Another stamps signature images and text onto an existing PDF
 * by rendering into memory and then overwriting the same file. Both run on the thread pool. Two
 * overloads test whether a PDF opens, using the Com.Lormevik.Pdf renderer instead of iTextSharp.
 */
using Android.Graphics;
using Com.Lormevik.Pdf;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.Platforms.Android;
using MvvmCross.Plugin.File;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Document = iTextSharp.text.Document;

namespace Obnevio.Mobile.Droid.Util
{
    public class PdfUtil : IPdfUtil
    {
        /// <summary>
        /// Both services are resolved from the IoC container once, when the instance is
        /// constructed; the top activity's Activity itself is read later, when a font asset is
        /// copied.
        /// </summary>
        private readonly ISecureFileStore _fileStore = Mvx.IoCProvider.Resolve<ISecureFileStore>();
        private readonly IMvxAndroidCurrentTopActivity _androidCurrentTopActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();

        /// <summary>
        /// Returns the temp PDF path, or null when the list is empty, an image cannot be read or
        /// rotated, or any step throws, cancellation included. Each page is exactly its bitmap's
        /// pixel size, with zero margins.
        /// </summary>
        public async Task<string> ConvertImagesToPdf(string fileName, IList<Tuple<string, ImageOrientation>> images, Compression compression = Compression.Normal, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            return await Task.Run(() =>
            {
                string docPath = null;
                PdfWriter writer = null;
                Document document = null;
                FileStream pdfFileStream = null;

                try
                {
                    if (images == null || images.Count < 1)
                    {
                        return null;
                    }

                    // Only the file opening goes through NativePath; docPath keeps the form that
                    // is returned and passed to DeleteFile.
                    docPath = Mvx.IoCProvider.Resolve<IOfflineFileManager>().GetTempFilePath(fileName, "pdf");
                    // Create truncates, so a longer leftover file at the same temp path keeps no
                    // trailing bytes.
                    pdfFileStream = System.IO.File.Open(_fileStore.NativePath(docPath), FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                    for (int i = 0; i < images.Count; i++)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        // A failed read shows up as a null bitmapArray, which ends the conversion
                        // with null.
                        _fileStore.TryReadBinaryFile(images[i].Item1, out var bitmapArray);
                        if (bitmapArray == null)
                        {
                            return null;
                        }

                        using Bitmap importedBitmap = BitmapUtil.RotateBitmap(bitmapArray, images[i].Item2, compression);
                        // The rotated bitmap is disposed at the end of each iteration, after its
                        // PNG bytes have been taken.
                        if (importedBitmap == null)
                        {
                            return null;
                        }

                        // The first image sets the initial page size and opens the document, and
                        // the writer is attached to the stream only at that point.
                        if (i == 0)
                        {
                            document = new Document(new iTextSharp.text.Rectangle(importedBitmap.Width, importedBitmap.Height), 0, 0, 0, 0);
                            writer = PdfWriter.GetInstance(document, pdfFileStream);
                            document.Open();
                        }
                        else
                        {
                            // SetPageSize applies to the next page, so it must come before
                            // NewPage. For example, a 1200x1600 image followed by a 1600x1200 one
                            // gives a portrait page and then a landscape page.
                            document.SetPageSize(new iTextSharp.text.Rectangle(importedBitmap.Width, importedBitmap.Height));
                            document.NewPage();
                        }
                        // The bitmap is re-encoded as PNG and scaled to the full page, which
                        // equals the bitmap size, so the image fills the page.
                        var addedPage = iTextSharp.text.Image.GetInstance(BitmapUtil.GetBytes(importedBitmap, Bitmap.CompressFormat.Png));
                        addedPage.ScaleAbsolute(document.PageSize.Width, document.PageSize.Height);
                        document.Add(addedPage);
                        // Progress is the fraction of pages done: with 4 images it reports 0.25,
                        // 0.5, 0.75 and 1.
                        progress?.Report((float)(i + 1) / images.Count);
                    }
                }
                catch (Exception)
                {
                    // Any exception, including OperationCanceledException from the token, deletes
                    // the partly written file and makes the method return null.
                    Mvx.IoCProvider.Resolve<IOfflineFileManager>().DeleteFile(docPath);
                    docPath = null;
                }
                finally
                {
                    // Cleanup runs on every path: the document is closed before the writer and the
                    // stream, so it finishes writing before the stream is disposed. Progress
                    // always ends at 1, even when null is returned.
                    document?.Close();
                    writer?.Close();
                    pdfFileStream?.Dispose();
                    progress?.Report(1);
                }

                return docPath;
            }
            );
        }

        /// <summary>
        /// Stamps each signature onto its page and overwrites pdfFullPath with the result. A
        /// non-empty pdfPassword goes to the reader as UTF-8 bytes, and null signatures or
        /// signatures without a Rectangle are skipped.
        /// </summary>
        public Task BurnSignatures(string pdfFullPath, string pdfPassword, IList<Signature> signatures)
        {
            void callback()
            {
                // Output goes to memory because the input file stays open for reading while the
                // stamper writes.
                MemoryStream memoryStream = new MemoryStream();
                try
                {
                    byte[] result;
                    using (FileStream inputPdfFileStream = System.IO.File.Open(pdfFullPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        // Counts the font files copied to disk, which gives each one a distinct
                        // name (pdfFullPath + i + ".ttf") and lets all of them be deleted after
                        // the stamper closes.
                        int i = 0;
                        PdfReader reader = new PdfReader(inputPdfFileStream, string.IsNullOrEmpty(pdfPassword) ? null : System.Text.Encoding.UTF8.GetBytes(pdfPassword));
                        PdfStamper stamper = new PdfStamper(reader, memoryStream);
                        foreach (var signature in signatures)
                        {
                            if (signature == null || signature.Rectangle == null)
                            {
                                continue;
                            }

                            // Signature page numbers are zero-based, while iTextSharp pages start
                            // at 1.
                            var canvas = stamper.GetOverContent(signature.PageNum + 1);
                            // Flips the vertical axis: for a page 842 high and a Bottom of 100,
                            // the signature's lower-left corner is drawn at y = 742.
                            float yPosition = reader.GetPageSize(signature.PageNum + 1).Height - signature.Rectangle.Bottom;
                            // Text containing any character above 255 cannot be encoded in the
                            // CP1252 fonts used below, so it is drawn from signature.Data as an
                            // image, the same way as image signatures.
                            if (signature.Type == SignatureType.Image || (signature.Text != null && signature.Text.Any(c => c > 255)))
                            {
                                byte[] imageBytes;
                                if (signature.Type == SignatureType.Image)
                                {
                                    // Image signatures are decoded and re-encoded as PNG; if
                                    // decoding fails, the signature is skipped.
                                    var bitmap = BitmapUtil.TryDecodeSampledBitmapFromBytes(signature.Data);
                                    if (bitmap == null)
                                    {
                                        continue;
                                    }
                                    imageBytes = BitmapUtil.GetBytes(bitmap, Bitmap.CompressFormat.Png);
                                }
                                else
                                {
                                    imageBytes = signature.Data;
                                }
                                if (imageBytes == null)
                                {
                                    continue;
                                }
                                var image = iTextSharp.text.Image.GetInstance(imageBytes);
                                // The image is placed at the flipped lower-left corner and
                                // stretched to the rectangle's width and height.
                                image.SetAbsolutePosition(signature.Rectangle.X, yPosition);
                                image.ScaleAbsolute(signature.Rectangle.Width, signature.Rectangle.Height);
                                canvas.AddImage(image);
                            }
                            else if (signature.Type == SignatureType.Text || signature.Type == SignatureType.Date)
                            {
                                string fontAssetPath = FontUtil.GetFontAssetPath(signature.Font);
                                BaseFont baseFont;
                                if (!string.IsNullOrWhiteSpace(fontAssetPath))
                                {
                                    // Android assets are packed inside the app, so the font is
                                    // copied from the top activity's assets to a file next to the
                                    // PDF, where BaseFont can load and embed it.
                                    string tempPath = pdfFullPath + i.ToString() + ".ttf";
                                    using (var templateStream = _androidCurrentTopActivity.Activity.Assets.Open(fontAssetPath))
                                    using (var tempFileStream = System.IO.File.Open(tempPath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
                                    {
                                        templateStream.CopyTo(tempFileStream);
                                    }
                                    baseFont = BaseFont.CreateFont(tempPath, BaseFont.CP1252, true, false, null, null);
                                    i++;
                                }
                                else
                                {
                                    // Without a font asset, the standard Times Roman font is used
                                    // and is not embedded.
                                    baseFont = BaseFont.CreateFont(BaseFont.TIMES_ROMAN, BaseFont.CP1252, BaseFont.NOT_EMBEDDED);
                                }
                                // This is a binary search for the largest integer size from 1 to
                                // 8192 whose width and ascent-to-descent height both fit the
                                // rectangle. A size that fits raises left and a size that does not
                                // lowers right, so the loop ends with left one past the last
                                // fitting size. For example, if 24 is the largest size that fits,
                                // left ends at 25 and fontSize becomes 24.
                                int fontSize = 1;
                                int left = 1;
                                int right = 8192;
                                float textWidth = 0f;
                                float textDescent = 0f;
                                float textHeight = 0f;
                                while (left <= right)
                                {
                                    fontSize = (left + right) / 2;
                                    textWidth = baseFont.GetWidthPoint(signature.Text, fontSize);
                                    textDescent = baseFont.GetDescentPoint(signature.Text, fontSize);
                                    textHeight = baseFont.GetAscentPoint(signature.Text, fontSize) - textDescent;
                                    if (textWidth <= signature.Rectangle.Width && textHeight <= signature.Rectangle.Height)
                                    {
                                        left = fontSize + 1;
                                    }
                                    else
                                    {
                                        right = fontSize - 1;
                                    }
                                }
                                // If no size fits, left stays 1 and fontSize becomes 0.
                                fontSize = left - 1;
                                var colorInRGB = FontUtil.GetTextRGB(signature.Color);
                                // These are recomputed because the loop's last probe may have been
                                // a size that did not fit.
                                textDescent = baseFont.GetDescentPoint(signature.Text, fontSize);
                                textHeight = baseFont.GetAscentPoint(signature.Text, fontSize) - textDescent;
                                canvas.SetColorFill(new iTextSharp.text.BaseColor(colorInRGB.Item1, colorInRGB.Item2, colorInRGB.Item3));
                                canvas.SetFontAndSize(baseFont, fontSize);
                                canvas.BeginText();
                                // The text is centered on the rectangle's horizontal midpoint. The
                                // baseline is raised by half the free height and by the negative
                                // descent, which centers the glyph box. For example, a box height
                                // of 40, a text height of 20 and a descent of -4 put the baseline
                                // 14 above yPosition.
                                canvas.ShowTextAligned(PdfContentByte.ALIGN_CENTER, signature.Text, signature.Rectangle.X + signature.Rectangle.Width / 2, yPosition + (signature.Rectangle.Height - textHeight) / 2 - textDescent, 0);
                                canvas.EndText();
                            }
                        }
                        // Closing the stamper completes the output in memoryStream, and only after
                        // that are the temporary fonts deleted.
                        stamper.Close();
                        for (int j = 0; j < i; j++)
                        {
                            System.IO.File.Delete(pdfFullPath + j.ToString() + ".ttf");
                        }
                    }
                    // The input stream is already closed here, so the same path can be reopened
                    // for writing.
                    result = memoryStream.ToArray();
                    // Create truncates the file, so no old bytes remain past the new length if the
                    // stamped PDF is shorter than the original.
                    using (FileStream fileStream = System.IO.File.Open(pdfFullPath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                    {
                        fileStream.Write(result, 0, result.Length);
                    }
                }
                finally
                {
                    memoryStream?.Dispose();
                }
            }
            return Task.Run(callback);
        }

        /// <summary>
        /// Maps the path to native form and reports whether the renderer's Open returned anything
        /// other than -1. The document is closed on both the normal path and the exception path.
        /// </summary>
        public bool PDFPasswordCheck(string path, string password)
        {
            Com.Lormevik.Pdf.Document doc = new Com.Lormevik.Pdf.Document();
            int openerror = 1; //initialize this to value 1 and is opensuccessfull

            try
            {
                string nativePath = Mvx.IoCProvider.Resolve<IMvxFileStore>().NativePath(path);
                if (nativePath.StartsWith("file://"))
                {
                    nativePath = nativePath.Substring(7);
                }

                openerror = doc.Open(nativePath, null);

                if (doc.IsOpened)
                {
                    doc.Close();
                    doc = null;
                }

            }
            catch (Exception)
            {
                if (doc.IsOpened)
                {
                    doc.Close();
                    doc = null;
                }
            }

            return openerror != -1;
        }

        /// <summary>
        /// Whether the PDF in the stream opens with the password (null tries without one). As
        /// with the path overload, only -1 from the renderer counts as a failed open. A seekable
        /// stream is put back at the position it was read from.
        /// </summary>
        public bool PDFPasswordCheck(Stream stream, string password)
        {
            Com.Lormevik.Pdf.Document doc = new Com.Lormevik.Pdf.Document();
            int openerror = 1;
            // The position is saved before reading so the finally block can rewind; a non-seekable
            // stream is left consumed.
            long position = stream.CanSeek ? stream.Position : 0;

            try
            {
                byte[] data;
                using (var memoryStream = new MemoryStream())
                {
                    // Copies the rest of the stream from its current position into a byte array,
                    // which is the form OpenMem takes.
                    stream.CopyTo(memoryStream);
                    data = memoryStream.ToArray();
                }

                openerror = doc.OpenMem(data, password);
            }
            catch (Exception)
            {
            }
            finally
            {
                if (doc.IsOpened)
                {
                    doc.Close();
                }
                if (stream.CanSeek)
                {
                    stream.Position = position;
                }
            }

            return openerror != -1;
        }
    }
}
