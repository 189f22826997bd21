/*
 * Describes the request for the GetThumbnailHandler endpoint. GetThumbnailnewWS pairs the relative
 * path and handler ID with GetThumbnailnewRequest, whose settable properties name a repository,
 * document, page, size, annotation flag, search and version. Only exanno is derived, and it is
 * built from the user settings each time it is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MvvmCross;

using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Rest;

namespace Obnevio.Mobile.Core.Network.Document
{
    /// <summary>
    /// Request data for <see cref="GetThumbnailnewWS"/>.
    /// </summary>
    public class GetThumbnailnewRequest
    {
        /// <inheritdoc cref="GetThumbnailRequest.RepositoryName"/>
        public string repository { get; set; }

        /// <inheritdoc cref="GetStartEndPosRequest.docID"/>
        public int docID { get; set; } 

        /// <inheritdoc cref="PageInfo.PageNumber"/>
        public int pageNum { get; set; } 

        /// <inheritdoc cref="GetThumbnailRequest.Width"/>
        public int w { get; set; } 

        /// <inheritdoc cref="GetThumbnailRequest.Height"/>
        public int h { get; set; } 

        /// <inheritdoc cref="GetThumbnailRequest.ShowAnnotations"/>
        public int annotation { get; set; } 

        /// <inheritdoc cref="GetTileDataRequest.SearchID"/>
        public string search { get; set; } 

        /// <inheritdoc cref="PageInfo.Version"/>
        public int version { get; set; } = 0;

        /// <inheritdoc cref="GetThumbnailRequest.ExcludeAnnotationTypes"/>
        public AnnotationType[] exanno
        {
            // Nothing is cached: every read resolves the settings again, so a settings change
            // between two reads alters the next value.
            get
            {
                // IUserSettingsManager has to be registered in the MvvmCross container before this
                // getter runs. The edit-annotations add-on flag then decides between the full
                // exclusion list and none.
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportEditAnnotations)
                {
                    // Get all annotations types
                    var excludedTypes = new List<AnnotationType>(){
                        AnnotationType.Note,
                        AnnotationType.Stamp,
                        AnnotationType.FreeHand,
                        AnnotationType.Attachment,
                        AnnotationType.Highlight,
                        AnnotationType.Redaction,
                        AnnotationType.Rectangle,
                        AnnotationType.Underline,
                        AnnotationType.Strikeout,
                        AnnotationType.TextBox,
                        AnnotationType.Callout,
                        AnnotationType.Polyline,
                        AnnotationType.Line,
                    };

                    // Include bitmap if the userSettings say to
                    if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportBitmapAnnotation)
                    {
                        // Bitmap is appended last, and only when both add-on flags are set, so the
                        // list then holds 14 types instead of 13.
                        excludedTypes.Add(AnnotationType.Bitmap);
                    }
                    // ToArray makes a new array on each read, so a caller that edits the result
                    // does not change what later reads return.
                    return excludedTypes.ToArray();
                }
                else
                {
                    // With the edit flag off, the bitmap flag is never consulted, and the result
                    // is a zero-length array, not null.
                    return Array.Empty<AnnotationType>(); // Exclude nothing
                }
            }
        }
    }

    /// <summary>
    /// Webservice to get a thumbnail of a page in Obnevio.
    /// </summary>
    [RelativePath("WebAccessMobile/WebAccessMobileService/GetThumbnailHandler.ashx/WriteThumbnailData")]
    [RwsHandlerId(2162732)]
    public class GetThumbnailnewWS : JsonWebService<GetThumbnailnewRequest>
    {
    }
}
