/*
 * Holds the request for the ImportandExport GetTileData endpoint through GetTileDataNewWS, which
 * supplies only the relative path and handler ID. GetTileDataNewRequest carries the tile position,
 * scale, rotation, size, search, timestamp, landscape and annotation values that
 * GetTileDataRequest documents, under short lowercase names. It also adds repository and a version
 * that defaults to 0. Its exanno property is computed from user settings rather than stored, so it
 * has no setter.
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
    /// Request properties for <see cref="GetTileDataNewWS"/>.
    /// </summary>
    public class GetTileDataNewRequest
    {
        /// <inheritdoc cref="GetStartEndPosRequest.docID"/>
        public int id { get; set; }

        /// <inheritdoc cref="PageInfo.PageNumber"/>
        public int pagenum { get; set; }

        /// <summary>
        /// Rotation degrees.
        /// </summary>
        public int rotation { get; set; }

        /// <inheritdoc cref="GetTileDataRequest.Scale"/>
        public int scale { get; set; }

        /// <inheritdoc cref="GetTileDataRequest.X"/>
        public int x { get; set; }

        /// <inheritdoc cref="GetTileDataRequest.Y"/>
        public int y { get; set; }

        /// <inheritdoc cref="GetTileDataRequest.SearchID"/>
        public string searchID { get; set; }

        /// <inheritdoc cref="GetTileDataRequest.Ticks"/>
        public long time { get; set; }

        /// <inheritdoc cref="GetTileDataRequest.IsLandScape"/>
        public int landscapeMode { get; set; }

        /// <inheritdoc cref="GetThumbnailRequest.ShowAnnotations"/>
        public int annotation { get; set; }

        /// <inheritdoc cref="GetTileDataRequest.TileWidth"/>
        public int width { get; set; }

        /// <inheritdoc cref="GetTileDataRequest.TileHeight"/>
        public int height { get; set; }

        /// <inheritdoc cref="GetThumbnailRequest.ExcludeAnnotationTypes"/>
        public AnnotationType[] exanno
        {
            // This is a getter only, so exanno cannot be assigned, and each read rebuilds its
            // value from the current settings.
            get
            {
                // Both add-on flags come from IUserSettingsManager, resolved through the MvvmCross
                // container, which must hold a registration before this runs. When the edit flag
                // is true, all thirteen listed types are excluded.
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
                        // With the edit flag and the bitmap flag both true, the result has 14
                        // entries ending in Bitmap. With edit true and bitmap false, it has the 13
                        // listed.
                        excludedTypes.Add(AnnotationType.Bitmap);
                    }
                    // Each read returns a new array, so two reads give distinct instances even
                    // when their contents match.
                    return excludedTypes.ToArray();
                }
                else
                {
                    // When the edit flag is false, the result is an empty array whatever the
                    // bitmap flag says, so nothing is excluded.
                    return Array.Empty<AnnotationType>(); // Exclude nothing
                }
            }
        }

        /// <inheritdoc cref="GetThumbnailRequest.RepositoryName"/>
        public string repository { get; set; }

        /// <inheritdoc cref="PageInfo.Version"/>
        public int version { get; set; } = 0;
    }

    /// <summary>
    /// Web service to get data about a thumbnail.
    /// </summary>
    [RelativePath("WebAccessMobile/WebAccessMobileService/ImportandExport.ashx/GetTileData")]
    [RwsHandlerId(2162741)]
    public class GetTileDataNewWS : JsonWebService<GetTileDataNewRequest>
    {
    }
}
