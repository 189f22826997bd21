/*
 * Calls the GetAllAnnotations handler and, after the base class has deserialized the JSON
 * response, post-processes each returned annotation in order. Each item gets the document ID taken
 * from the request, and its raw MoreInfo JSON is converted into a typed details object chosen by
 * the annotation type. Sticky notes also receive an Index that counts notes within each run of
 * consecutive items on the same page.
 */
using Obnevio.Mobile.Core.Model;
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;

namespace Obnevio.Mobile.Core.Network
{
    /* RWS URL: http://[host]/WebAccessMobile/WebAccessMobileService/Annotation.ashx/GetAllAnnotations
     * RWS Method Name: WebAccessMobileService.Handlers.Handler_GetAllAnnotations
     * RWS ID: 1048580 (0x100004)
     */

    /// <summary>
    /// Gets all annotations from the document with any version.
    /// </summary>
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Annotation.ashx/GetAllAnnotations")]
    [BaseWebService.RwsHandlerId(0x100004)]
    public class GetAllAnnotationsWS : JsonWebService<GetAllAnnoatioinsRequest, AllAnnotationInfoList>
    {
        /// <summary>
        /// The base call must come first because it fills ResponseData, which the loop reads.
        /// RequestData must still hold the request that produced this response, since its
        /// documentId is copied onto every item.
        /// </summary>
        protected override void ParseResponseJsonData(string jsonString)
        {
            base.ParseResponseJsonData(jsonString);

            // Starts at -1 so the first item normally counts as a page change; if that item's page
            // is -1 the reset is skipped, but noteIndex is already 0.
            int pageNum = -1;
            int noteIndex = 0;
            foreach (AnnotationInfo item in ResponseData.Annotations)
            {
                item.DocumentId = RequestData.documentId;

                // The counter resets whenever the page differs from the previous item's page, not
                // once per distinct page: for items on pages 0, 0, 1, 0, notes get indices 0, 1,
                // then 0, then 0 again.
                if (pageNum != item.Page)
                {
                    pageNum = item.Page;
                    noteIndex = 0;
                }

                // Several types share a details class, such as Highlight, Redaction, Strikeout and
                // Underline all using BlockAnnotationInfo; a type with no case here leaves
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
                            // Post-increment gives this note the current count and advances the
                            // counter for the next note on the same page.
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
