using System.Collections.Generic;
using System.Linq;

using MvvmCross;

using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Rest;

namespace Obnevio.Mobile.Core.Network.Document
{
    /// <summary>
    /// Request data for <see cref="GetTileDataWS"/>.
    /// </summary>
    public class GetTileDataRequest
    {
        /// <inheritdoc cref="GetStartEndPosRequest.docID"/>
        public int EntryID { get; set; }

        /// <inheritdoc cref="PageInfo.PageNumber"/>
        public int PageNumber { get; set; }

        /// <summary>
        /// Rotation degrees.
        /// </summary>
        public int Rotation { get; set; }

        /// <summary>
        /// The thumbnail scale.
        /// </summary>
        public int Scale { get; set; }

        /// <summary>
        /// x coordinate of top left corner of thumbnail.
        /// </summary>
        public int X { get; set; }

        /// <summary>
        /// y coordinate of top left corner of thumbnail.
        /// </summary>
        public int Y { get; set; }

        /// <summary>
        /// String version of search ID.
        /// </summary>
        public string SearchID { get; set; }

        /// <summary>
        /// Ticks to uniquely identify a thumbnail.
        /// </summary>
        public long Ticks { get; set; }

        /// <summary>
        /// Sets 1 for landscape thumbnails, and 0 for portrait thumbnails.
        /// </summary>
        public int IsLandScape { get; set; }

        /// <inheritdoc cref="GetThumbnailRequest.ShowAnnotations"/>
        public int ShouldShowAnnotation { get; set; }

        /// <inheritdoc cref="GetThumbnailRequest.ExcludeAnnotationTypes"/>
        public AnnotationType[] ExcludeAnnotationTypes
        {
            get
            {
                // Settings are resolved each time this getter runs, and the form data calls it
                // once per request.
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
                        // Bitmap joins the excluded set only when the bitmap add-on setting is
                        // also on.
                        excludedTypes.Add(AnnotationType.Bitmap);
                    }
                    return excludedTypes.ToArray();
                }
                else
                {
                    // A new empty array is returned here, so the form field "exanno" is sent as an
                    // empty string rather than being omitted.
                    return new AnnotationType[] { }; // Exclude nothing
                }
            }
        }

        /// <summary>
        /// Width of the tile.
        /// </summary>
        public int TileWidth { get; set; }

        /// <summary>
        /// Height of the tile.
        /// </summary>
        public int TileHeight { get; set; }
    }

    /// <summary>
    /// Web service to get data of a thumbnail.
    /// </summary>
    [RelativePath("WebAccessMobile/GetTileDataIphone.aspx")]
    public class GetTileDataWS : WwwFormWebService<GetTileDataRequest>
    {
        /// <inheritdoc/>
        protected override Dictionary<string, object> ParseRequestData()
        {
            // These keys are the form field names the page expects and differ from the property
            // names, e.g. EntryID becomes "id" and Ticks becomes "time"; TileWidth and TileHeight
            // are never sent by this service.
            return new Dictionary<string, object>()
            {
                { "id", RequestData.EntryID },
                { "pagenum", RequestData.PageNumber },
                { "rotation", RequestData.Rotation },
                { "scale", RequestData.Scale },
                { "x", RequestData.X },
                { "y", RequestData.Y },
                { "searchID", RequestData.SearchID },
                { "time", RequestData.Ticks },
                { "landscapeMode", RequestData.IsLandScape},
                { "showAnnotation", RequestData.ShouldShowAnnotation},
                { "exanno",string.Join(",", RequestData.ExcludeAnnotationTypes.Select(i => ((int)i).ToString()))},
            };
        }
    }
}
