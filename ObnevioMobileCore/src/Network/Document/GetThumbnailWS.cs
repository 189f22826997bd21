using System;
using System.Linq;
using System.Collections.Generic;

using MvvmCross;

using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;

namespace Obnevio.Mobile.Core.Network.Document
{
    /// <summary>
    /// Request data for <see cref="GetThumbnailWS"/>.
    /// </summary>
    public class GetThumbnailRequest
    {
        /// <summary>
        /// Repository name.
        /// </summary>
        public string RepositoryName { get; set; }

        /// <inheritdoc cref="GetStartEndPosRequest.docID" />
        public int EntryID { get; set; }

        /// <summary>
        /// Page number.
        /// </summary>
        public int PageNumber { get; set; }

        /// <summary>
        /// If is set, show annotations on thumbnails.
        /// </summary>
        public bool ShowAnnotations { get; set; }

        /// <summary>
        /// Annotations to exclude from the thumbnail.
        /// </summary>
        public AnnotationType[] ExcludeAnnotationTypes
        {
            get
            {
                // The settings manager is resolved on every read, so the list reflects the current
                // settings each time the thumbnail query is built, and reading this property
                // requires the IoC container to be set up.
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
                        // Bitmap is added only when both edit and bitmap add-on settings are on;
                        // with edit support on and bitmap support off, bitmap annotations still
                        // appear on the thumbnail.
                        excludedTypes.Add(AnnotationType.Bitmap);
                    }
                    return excludedTypes.ToArray();
                }
                else
                {
                    // With edit support off, an empty array is returned, so the query gets an
                    // empty "exanno" value rather than no key at all.
                    return Array.Empty<AnnotationType>(); // Exclude nothing
                }
            }
        }

        /// <summary>
        /// The destination width to reduce the thumbnail.
        /// </summary>
        /// <remarks>
        /// If width is set without height, there is an assumption the image will be cropped.
        /// </remarks>
        public int Width { get; set; }

        /// <summary>
        /// The destination height to reduce the thumbnail.
        /// </summary>
        /// <remarks>
        /// If height is set without width, there is an assumption the image will be cropped.
        /// </remarks>
        public int Height { get; set; }
    }

    /// <summary>
    /// Webservice to get a thumbnail of a page in Obnevio.
    /// </summary>
    [RelativePath("WebAccessMobile/thumbnail.aspx")]
    public class GetThumbnailWS : BaseWebService
    {
        /// <summary>
        /// The Request data to send.
        /// </summary>
        /// <remarks>
        /// Changed into url query parameters in <see cref="GetQueryParameters"/>.
        /// </remarks>
        public GetThumbnailRequest RequestData { get; set; }

        /// <inheritdoc/>
        public override Dictionary<string, object> GetQueryParameters()
        {
            // The base parameters are kept and may be overwritten by the keys below; a null result
            // from the base is replaced with an empty dictionary so the assignments never fail.
            Dictionary<string, object> queryParameters = base.GetQueryParameters() ?? new Dictionary<string, object>();
            queryParameters["r"] = RequestData.RepositoryName;
            queryParameters["i"] = RequestData.EntryID;
            queryParameters["p"] = RequestData.PageNumber;
            queryParameters["showanno"] = RequestData.ShowAnnotations;
            // Types are sent as their integer enum values joined by commas, e.g. Note and Stamp
            // become their two numbers separated by a comma; reordering or renumbering the enum
            // changes what is sent.
            queryParameters["exanno"] = string.Join(",", RequestData.ExcludeAnnotationTypes.Select(i => ((int)i).ToString()));
            // Zero or negative sizes leave "w" or "h" out of the query, so setting only one of
            // them sends a single dimension.
            if (RequestData.Width > 0)
            {
                queryParameters["w"] = RequestData.Width;
            }
            if (RequestData.Height > 0)
            {
                queryParameters["h"] = RequestData.Height;
            }
            return queryParameters;
        }
    }
}
