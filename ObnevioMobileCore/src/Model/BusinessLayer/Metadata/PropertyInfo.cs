/*
 * Carries an item's system properties and its geometry, and keeps a JSON geometry in step with a
 * typed Geometry object. Assigning Geometry reads the JSON's integer "Type" and deserializes it
 * into the matching point, line, polygon or multi-part class, including the Z, M and ZM variants.
 * SetGeometry and SetGeometryText record edits behind flags. Changes turns those flags into a
 * dictionary of update keys, and ResetGeometry clears both values and flags. Assigning Geometry
 * directly never sets the flags, so loading stored data does not count as an edit.
 */
using Obnevio.Mobile.Core.Network.Metadata;
using Obnevio.Mobile.Core.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Metadata
{
    public class PropertyInfo
    {
        /// <summary>
        /// GeoPoint starts as an empty string, not null.
        /// </summary>
        public string GeoPoint { get; set; } = "";
        public string LastModified { get; set; }
        public string CreationDate { get; set; }
        public string CreatedBy { get; set; }
        public string Owner { get; set; }
        public bool? IsIndexed { get; set; }
        public int? PageCount { get; set; }
        public int VolumeID { get; set; }
        public string VolumeName { get; set; }

        /// <summary>
        /// This is the raw JSON form. GeometryObject is derived from it in the setter below.
        /// </summary>
        private JObject _geometry;

        public JObject Geometry
        {
            get
            {
                return _geometry;
            }

            set
            {
                _geometry = value;
                // A null JSON value also clears the typed object, so the two stay in step.
                if ((object)_geometry is null)
                {
                    GeometryObject = null;
                    return;
                }

                // The switch has no default case. A Type value that matches no case below leaves
                // GeometryObject holding its previous value.
                WkbGeoType geoType = (WkbGeoType)_geometry["Type"].Value<int>();
                switch (geoType)
                {
                    // For WkbNone the JSON is still kept, but no typed object exists.
                    case WkbGeoType.WkbNone:
                        GeometryObject = null;
                        return;

                    case WkbGeoType.WkbPoint:
                        // Json.NET maps the JSON properties onto the chosen class. Every case
                        // below follows the same pattern for its own shape.
                        GeometryObject = _geometry.ToObject<Point2D>();
                        return;

                    case WkbGeoType.WkbLineString:
                        GeometryObject = _geometry.ToObject<LineString>();
                        return;

                    case WkbGeoType.WkbPolygon:
                        GeometryObject = _geometry.ToObject<Polygon>();
                        return;

                    case WkbGeoType.WkbMultiPoint:
                        GeometryObject = _geometry.ToObject<MultiPoint>();
                        return;

                    case WkbGeoType.WkbMultiLineString:
                        GeometryObject = _geometry.ToObject<MultiLineString>();
                        return;

                    case WkbGeoType.WkbMultiPolygon:
                        GeometryObject = _geometry.ToObject<MultiPolygon>();
                        return;

                    case WkbGeoType.WkbPointZ:
                        GeometryObject = _geometry.ToObject<PointZ>();
                        return;

                    case WkbGeoType.WkbLineStringZ:
                        GeometryObject = _geometry.ToObject<LineStringZ>();
                        return;

                    case WkbGeoType.WkbPolygonZ:
                        GeometryObject = _geometry.ToObject<PolygonZ>();
                        return;

                    case WkbGeoType.WkbMultiPointZ:
                        GeometryObject = _geometry.ToObject<MultiPointZ>();
                        return;

                    case WkbGeoType.WkbMultiLineStringZ:
                        GeometryObject = _geometry.ToObject<MultiLineStringZ>();
                        return;

                    case WkbGeoType.WkbMultiPolygonZ:
                        GeometryObject = _geometry.ToObject<MultiPolygonZ>();
                        return;

                    case WkbGeoType.WkbPointM:
                        GeometryObject = _geometry.ToObject<PointM>();
                        return;

                    case WkbGeoType.WkbLineStringM:
                        GeometryObject = _geometry.ToObject<LineStringM>();
                        return;

                    case WkbGeoType.WkbPolygonM:
                        GeometryObject = _geometry.ToObject<PolygonM>();
                        return;

                    case WkbGeoType.WkbMultiPointM:
                        GeometryObject = _geometry.ToObject<MultiPointM>();
                        return;

                    case WkbGeoType.WkbMultiLineStringM:
                        GeometryObject = _geometry.ToObject<MultiLineStringM>();
                        return;

                    case WkbGeoType.WkbMultiPolygonM:
                        GeometryObject = _geometry.ToObject<MultiPolygonM>();
                        return;

                    case WkbGeoType.WkbPointZM:
                        GeometryObject = _geometry.ToObject<PointZM>();
                        return;

                    case WkbGeoType.WkbLineStringZM:
                        GeometryObject = _geometry.ToObject<LineStringZM>();
                        return;

                    case WkbGeoType.WkbPolygonZM:
                        GeometryObject = _geometry.ToObject<PolygonZM>();
                        return;

                    case WkbGeoType.WkbMultiPointZM:
                        GeometryObject = _geometry.ToObject<MultiPointZM>();
                        return;

                    case WkbGeoType.WkbMultiLineStringZM:
                        GeometryObject = _geometry.ToObject<MultiLineStringZM>();
                        return;

                    case WkbGeoType.WkbMultiPolygonZM:
                        GeometryObject = _geometry.ToObject<MultiPolygonZM>();
                        return;
                }
            }
        }

        /// <summary>
        /// Only the Geometry JSON takes part in serialization. The typed object is rebuilt from it
        /// whenever Geometry is set.
        /// </summary>
        [JsonIgnore()]
        public Geometry GeometryObject { get; set; }

        public string GeoLocation { get; set; }

        public string GeometryText { get; set; }

        /// <summary>
        /// These flags are set only by SetGeometry and SetGeometryText, and cleared only by
        /// ResetGeometry. Setting a value back to its earlier state does not clear them.
        /// </summary>
        private bool _geometryChanged = false;
        private bool _geometryTextChanged = false;
        /// <summary>
        /// A new dictionary is built on every read. It is empty unless one of the flags is set.
        /// </summary>
        public Dictionary<string, object> Changes
        {
            get
            {
                var returnChanges = new Dictionary<string, object>();
                if (_geometryChanged || _geometryTextChanged)
                {
                    // A cleared geometry reports only removeGeometry. No geometryText is sent in
                    // that case, even if text was set.
                    if (GeometryObject == null)
                    {
                        returnChanges["removeGeometry"] = true;
                    }
                    else
                    {
                        // Only points send coordinates. Other shapes add no coordinate keys, only
                        // geometryText when there is any. For example, a point with X 3, Y 4 and Z
                        // 5 yields geometryType, pointX 3, pointY 4 and pointZ 5.
                        if (GeometryObject is Point2D)
                        {
                            var point = (GeometryObject as Point2D).P;
                            returnChanges["geometryType"] = (int)this.GeometryObject.Type;
                            returnChanges["pointX"] = point.X;
                            returnChanges["pointY"] = point.Y;
                            if (point.Z.HasValue)
                            {
                                returnChanges["pointZ"] = point.Z.Value;
                            }
                            if (point.M.HasValue)
                            {
                                returnChanges["pointM"] = point.M.Value;
                            }
                        }

                        // Text that is empty or only whitespace is left out.
                        if (!string.IsNullOrWhiteSpace(GeometryText))
                        {
                            returnChanges["geometryText"] = GeometryText;
                        }
                    }
                }

                return returnChanges;
            }
        }

        /// <summary>
        /// Only GeometryObject is replaced and the Geometry JSON keeps its earlier value. Passing a
        /// value that compares equal with != leaves the flag untouched.
        /// </summary>
        public void SetGeometry(Geometry geometry)
        {
            if (this.GeometryObject != geometry)
            {
                this.GeometryObject = geometry;
                _geometryChanged = true;
            }
        }

        /// <summary>
        /// The argument is stored as GeometryText. Passing the current text again does not set the
        /// flag.
        /// </summary>
        public void SetGeometryText(string address)
        {
            if (this.GeometryText != address)
            {
                this.GeometryText = address;
                _geometryTextChanged = true;
            }
        }

        /// <summary>
        /// Clears both values and both flags, so Changes returns an empty dictionary afterwards.
        /// The Geometry JSON is not touched.
        /// </summary>
        public void ResetGeometry()
        {
            this.GeometryObject = null;
            _geometryChanged = false;
            this.GeometryText = null;
            _geometryTextChanged = false;
        }
    }
}
