/*
 * Requests the annotations on one page of one document version and, once the base class has
 * deserialized the JSON, turns each annotation's raw MoreInfo JSON into a typed details object
 * selected by its annotation type. Sticky notes are also numbered in the order the response lists
 * them. The request model holds the document ID, the version (0 meaning current) and a 0-based
 * page number.
 */
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using System;
using Newtonsoft.Json.Linq;


namespace Obnevio.Mobile.Core.Network
{
    /* RWS URL: http://[host]/WebAccessMobile/WebAccessMobileService/Annotation.ashx/GetAnnotations
     * RWS Method Name: WebAccessMobileService.Handlers.Handler_GetAnnotations
     * RWS ID: 1048577 (0x100001)
     */

    /// <summary>
    /// Request data model for GetAnnotationsWS.
    /// </summary>
    public class GetAnnotationsRequest
    {
        /// <summary>
        /// Document ID.
        /// </summary>
        public int documentId { get; set; }

        /// <summary>
        /// 0 for the current version.
        /// </summary>
        public int versionNum { get; set; }

        /// <summary>
        /// The page number which annotations are on.
        /// Unlike rendition's page number, this is a 0 based number.
        /// </summary>
        public int pageNum { get; set; }
    }

    /// <summary>
    /// The attributes give the relative URL path and handler ID for this service, while the generic
    /// arguments fix the request model and the type that ResponseData is deserialized into.
    /// </summary>
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Annotation.ashx/GetAnnotations")]
    [BaseWebService.RwsHandlerId(0x100001)]
    public class GetAnnotationsWS : JsonWebService<GetAnnotationsRequest, AnnotationInfoList>
    {

        /// <summary>
        /// The base call has to run first, since it populates ResponseData. The loop then changes
        /// those annotation objects in place, so callers see the typed details on the same items.
        /// </summary>
        protected override void ParseResponseJsonData(string jsonString)
        {
            base.ParseResponseJsonData(jsonString);

            // One counter spans the whole response, so notes are numbered 0, 1, 2 in the order
            // returned, whatever other types lie between them. For example, Note, Line, Note gives
            // the two notes indices 0 and 1.
            int noteIndex = 0;
            foreach (AnnotationInfo item in ResponseData.Annotations)
            {
                // FreeHand and Polyline both map to VectorAnnotationInfo, and the text-markup and
                // redaction types map to BlockAnnotationInfo; an unmatched type leaves
                // MoreInfoObject not set by this loop.
                switch (item.Type)
                {
                    case AnnotationType.Attachment:
                        item.MoreInfoObject = item.MoreInfo.ToObject<AttachmentAnnotationInfo>();
                        break;
                    case AnnotationType.Bitmap:
                        item.MoreInfoObject = item.MoreInfo.ToObject<BitmapAnnotationInfo>();
                        break;
                    case AnnotationType.FreeHand:
                        item.MoreInfoObject = item.MoreInfo.ToObject<VectorAnnotationInfo>();
                        break;
                    case AnnotationType.Highlight:
                        item.MoreInfoObject = item.MoreInfo.ToObject<BlockAnnotationInfo>();
                        break;
                    case AnnotationType.Callout:
                        item.MoreInfoObject = item.MoreInfo.ToObject<CalloutAnnotationInfo>();
                        break;
                    case AnnotationType.Line:
                        item.MoreInfoObject = item.MoreInfo.ToObject<LineAnnotationInfo>();
                        break;
                    case AnnotationType.Polyline:
                        item.MoreInfoObject = item.MoreInfo.ToObject<VectorAnnotationInfo>();
                        break;
                    case AnnotationType.Rectangle:
                        item.MoreInfoObject = item.MoreInfo.ToObject<RectangleAnnotationInfo>();
                        break;
                    case AnnotationType.Redaction:
                        item.MoreInfoObject = item.MoreInfo.ToObject<BlockAnnotationInfo>();
                        break;
                    case AnnotationType.Stamp:
                        item.MoreInfoObject = item.MoreInfo.ToObject<StampAnnotationInfo>();
                        break;
                    case AnnotationType.Strikeout:
                        item.MoreInfoObject = item.MoreInfo.ToObject<BlockAnnotationInfo>();
                        break;
                    case AnnotationType.Note:
                        {
                            item.MoreInfoObject = item.MoreInfo.ToObject<StickyNoteAnnotationInfo>();
                            StickyNoteAnnotationInfo stickyNoteAnnotation = item.MoreInfoObject as StickyNoteAnnotationInfo;
                            // Each note takes the current count and leaves the counter one higher
                            // for the next note.
                            stickyNoteAnnotation.Index = noteIndex++;
                        }
                        break;
                    case AnnotationType.TextBox:
                        item.MoreInfoObject = item.MoreInfo.ToObject<TextboxAnnotationInfo>();
                        break;
                    case AnnotationType.Underline:
                        item.MoreInfoObject = item.MoreInfo.ToObject<BlockAnnotationInfo>();
                        break;
                }
            }
        }
    }
}
