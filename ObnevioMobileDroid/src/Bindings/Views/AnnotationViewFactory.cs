using Android.Content;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    /// <summary>
    /// Factory class to create view objects given an annotation, the rotation and zoom factor
    /// </summary>
    public static class AnnotationViewFactory
    {
        /// <summary>
        /// Factory method to create an AnnotationView
        /// </summary>
        /// <param name="context">The context of the created AnnotationView</param>
        /// <param name="info">The annotation info used to create the given AnnotationView</param>
        /// <param name="rotation">The rotation of the current document the annotation is on</param>
        /// <param name="zoomFactor">The zoom factor of the annotation</param>
        /// <param name="displayRatio">The ratio for the annotation size in DPI </param>
        /// <returns>The created annotation view</returns>
        public static AnnotationView CreateAnnotationView(Context context, AnnotationInfo info,
            int rotation, float zoomFactor, float displayRatio)
        {
            // Every view gets the same rotation, zoom and display ratio, so any scaling difference
            // lives in the view class, not here.
            if (info != null)
            {
                switch (info.Type)
                {
                    case AnnotationType.STK:
                        return new StickyNoteView(context, info, rotation, zoomFactor, displayRatio);
                    case AnnotationType.STP:
                        return new StampView(context, info, rotation, zoomFactor, displayRatio);
                    case AnnotationType.BMP:
                        return new BitmapView(context, info, rotation, zoomFactor, displayRatio);
                    case AnnotationType.POL:
                        // Polygons and ellipses (below) both draw with VectorView; this is the
                        // only type sharing that pairs two cases outside the block group.
                        return new VectorView(context, info, rotation, zoomFactor, displayRatio);
                    case AnnotationType.ATT:
                        return new AttachmentView(context, info, rotation, zoomFactor, displayRatio);
                    case AnnotationType.LNK:
                    case AnnotationType.RDX:
                    case AnnotationType.MRK:
                    case AnnotationType.HTM:
                        // Four block-style types share one view choice, made from the extra block
                        // info. The cast yields null when MoreInfoObject is not a
                        // BlockAnnotationInfo, and reading hasTextPos then throws.
                        if ((info.MoreInfoObject as BlockAnnotationInfo).hasTextPos)
                        {
                            return new BlockViewWithTextPos(context, info, rotation, zoomFactor, displayRatio);
                        }
                        else
                        {
                            return new BlockView(context, info, rotation, zoomFactor, displayRatio);
                        }
                    case AnnotationType.REC:
                        return new RectangleView(context, info, rotation, zoomFactor, displayRatio);
                    case AnnotationType.TXT:
                        return new TextboxView(context, info, rotation, zoomFactor, displayRatio);
                    case AnnotationType.ELL:
                        return new VectorView(context, info, rotation, zoomFactor, displayRatio);
                    case AnnotationType.LIN:
                        return new LineView(context, info, rotation, zoomFactor, displayRatio);
                    case AnnotationType.CAL:
                        return new CalloutView(context, info, rotation, zoomFactor, displayRatio);
                }
            }
            // Null is returned for a null info and for any type not matched above, so callers must
            // check before adding the view.
            return null;
        }
    }
}
