/*
 * Draws block-style text markup annotations (highlight, redaction, underline and strikethrough) as
 * one filled rectangle. OnDrawContent takes the rectangle it is given and, for underline and
 * strikethrough, narrows it to a thin band placed by the sum of the annotation direction and page
 * rotation. It then fills the rectangle with the annotation color at an alpha chosen by type.
 * ContentRectangle scales the first stored rectangle by DisplayRatio, and redaction blocks with a
 * text position turn off both editing and resizing.
 */
using System.ComponentModel;

using Android.Content;
using Android.Graphics;

using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    public class BlockView : AnnotationView<BlockAnnotationInfo>
    {
        /// <summary>
        /// Rectangle from the latest draw; it is cleared on rotation changes and when Color or
        /// Rectangles change, and every OnDrawContent call rebuilds it.
        /// </summary>
        RectF _rect;

        /// <summary>
        /// The base rule applies except for redaction annotations that have a text position, which
        /// report false.
        /// </summary>
        public override bool CanEdit
        {
            get
            {
                if (Info != null)
                {
                    // do not allow re-position of the text of redaction block annotation
                    if (Info.Type == AnnotationType.Redaction && MoreInfo.hasTextPos)
                        return false;

                    return base.CanEdit;
                }

                return base.CanEdit;
            }
        }

        /// <summary>
        /// Resizing follows editability, so a locked redaction block shows no handle.
        /// </summary>
        public override bool HasResizingHandle
        {
            get
            {
                return CanEdit;
            }
        }

        public override RectF ContentRectangle
        {
            get
            {
                // Only the first stored rectangle is used; an empty array yields a zero-size
                // rectangle at the origin.
                if (MoreInfo.Rectangles.Length == 0)
                {
                    return new RectF();
                }
                else
                {
                    // Each edge is scaled by DisplayRatio; for example, Left 40 at ratio 1.5
                    // becomes 60.
                    return new RectF(MoreInfo.Rectangles[0].Left * DisplayRatio,
                        MoreInfo.Rectangles[0].Top * DisplayRatio,
                        MoreInfo.Rectangles[0].Right * DisplayRatio,
                        MoreInfo.Rectangles[0].Bottom * DisplayRatio);
                }
            }
        }

        public BlockView(Context context,
            AnnotationInfo info,
            int pageRotation,
            float scaleFactor,
            float displayRatio)
            : base(context, info, pageRotation, scaleFactor, displayRatio)
        {
        }

        protected override void RotationUpdated()
        {
            base.RotationUpdated();

            _rect = null;
        }

        protected override void OnAnnotationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names are matched as plain strings, so renaming either property would stop
            // this reset.
            if (e.PropertyName == "Color" || e.PropertyName == "Rectangles")
            {
                _rect = null;
            }

            base.OnAnnotationPropertyChanged(sender, e);
        }

        protected override void OnDrawContent(Canvas canvas, Rect rect)
        {
            if (canvas == null || rect == null)
            {
                return;
            }

            // highlight, Strikethrough, underline
            var alpha = 255;

            // Highlight, redaction and any unmatched type fill the whole given rectangle; only
            // highlight and redaction drop to half alpha.
            _rect = new RectF(rect);

            switch (Info.Type)
            {
                case AnnotationType.Highlight:
                    alpha = 127;
                    break;

                case AnnotationType.Redaction:
                    alpha = 127;
                    break;

                case AnnotationType.Underline:

                    // The band is 1.5 units thick on the bottom edge for 0, the left for 90, the
                    // top for 180 and the right for 270. Any other remainder leaves the full
                    // rectangle.
                    switch ((MoreInfo.Direction + PageRotation) % 360)
                    {
                        case 0:
                            _rect = new RectF(rect.Left, rect.Bottom - 1.5f, rect.Right, rect.Bottom);
                            break;

                        case 90:
                            _rect = new RectF(rect.Left, rect.Top, rect.Left + 1.5f, rect.Bottom);
                            break;

                        case 180:
                            _rect = new RectF(rect.Left, rect.Top, rect.Right, rect.Top + 1.5f);
                            break;

                        case 270:
                            _rect = new RectF(rect.Right - 1.5f, rect.Top, rect.Right, rect.Bottom);
                            break;

                    }
                    break;

                case AnnotationType.Strikethrough:

                    // The band is 1.5 units thick and centred, horizontal for 0 and 180 and
                    // vertical for 90 and 270; for example, Top 10 and Height 20 give a band from
                    // 19.25 to 20.75.
                    switch ((MoreInfo.Direction + PageRotation) % 360)
                    {
                        case 0:
                        case 180:
                            _rect = new RectF(rect.Left, rect.Top + rect.Height() / 2 - 0.75f, rect.Right, rect.Top + rect.Height() / 2 + 0.75f);
                            break;

                        case 90:
                        case 270:
                            _rect = new RectF(rect.Left + rect.Width() / 2 - 0.75f, rect.Top, rect.Left + rect.Width() / 2 + 0.75f, rect.Bottom);
                            break;

                    }

                    break;
            }

            // Red is read from the low byte, then green, then blue, and the top byte is ignored;
            // for example, 0x00336699 gives red 0x99, green 0x66 and blue 0x33.
            var color = new Color(
                (byte)(MoreInfo.Color & 0x000000FF),
                (byte)((MoreInfo.Color & 0x0000ff00) >> 8),
                (byte)((MoreInfo.Color & 0x00ff0000) >> 16),
                 alpha);

            // for redaction, annotation color #FFFFFF will be rendered as #DDDDDD
            if (Info.Type == AnnotationType.Redaction && MoreInfo.Color == 0x00FFFFFF)
            {
                color = new Color((byte)0xDD, (byte)0xDD, (byte)0xDD, alpha);
            }

            canvas.DrawRect(_rect, new Paint { Color = color });
        }
    }
}
