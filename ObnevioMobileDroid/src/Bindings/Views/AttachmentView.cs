/*
 * Draws an attachment annotation as an icon chosen from the attached file's extension, with a
 * paperclip icon as the fallback. The content rectangle has zero size at the annotation's scaled
 * position, so the icon's visible area comes entirely from the padding that this class adds to the
 * base padding.
 */
using System.IO;
using Android.Content;
using MvvmCross;

using MvvmCross.Base;
using Core = Obnevio.Mobile.Core;
using Android.Graphics;


namespace Obnevio.Mobile.Droid.Bindings.Views
{
    using Path = System.IO.Path;
    public class AttachmentView : AnnotationView<Core.Model.BusinessLayer.Annotation.AttachmentAnnotationInfo>
    {
        public AttachmentView(Context context, Core.Model.BusinessLayer.Annotation.AnnotationInfo info, int pageRotation, float scaleFactor, float displayRatio)
            : base(context, info, pageRotation, scaleFactor, displayRatio)
        { }

        /// <summary>
        /// Left equals right and top equals bottom, so the rectangle has zero size: a position of
        /// (10, 20) with a DisplayRatio of 2 gives (20, 40, 20, 40).
        /// </summary>
        public override RectF ContentRectangle => new RectF(MoreInfo.Position.X * DisplayRatio, MoreInfo.Position.Y * DisplayRatio, MoreInfo.Position.X * DisplayRatio, MoreInfo.Position.Y * DisplayRatio);

        /// <summary>
        /// The extra 14 is divided by ScaleFactor, so at scale 2 it adds 7 on top of the base
        /// padding.
        /// </summary>
        public override float PaddingDp => 14f / ScaleFactor + base.PaddingDp;

        protected override float DrawingInset => Setup.ConvertDpToPixel(base.PaddingDp);

        protected override void OnDrawContent(Canvas canvas, Rect rect)
        {
            if (canvas == null || rect == null)
                return;

            var resourceLoader = Mvx.IoCProvider.Resolve<IMvxResourceLoader>();
            // The extension is lowercased and its leading dot is trimmed, so "Report.PDF" becomes
            // "pdf" and maps to the icon "pdf.png".
            string extension = Path.GetExtension(this.MoreInfo.Filename)?.ToLower().Trim('.');

            string folderPath = "Images/Default/Attachments/";

            // Any extension without a bundled icon falls back to "paperclip.png".
            if (!resourceLoader.ResourceExists(folderPath + extension + ".png"))
                extension = "paperclip";

            string filePath = folderPath + extension + ".png";
            var assets = Android.App.Application.Context.Assets;
            using (var fileStream = assets.Open(filePath))
            {
                var options = new BitmapFactory.Options() { InPurgeable = true };

                using (var bitmap = BitmapFactory.DecodeStream(fileStream, null, options))
                {
                    canvas.DrawBitmap(bitmap, null, rect, new Paint());
                }
            }
        }
    }
}
