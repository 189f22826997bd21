/*
 * Models point, line string and polygon geometries, along with their multi-part forms and their Z,
 * M and ZM variants, as mutable objects that render themselves as well-known-text style strings.
 * Each concrete class reports its shape and dimension through the Type property as a WkbGeoType
 * member. GeoPoint holds the coordinates and supplies value equality. Rings, line strings and
 * polygons build their text from their points' ToString. Each multi-part class renders every
 * member with the member's own ToString, then cuts off the member's keyword with a fixed-length
 * Substring, so those lengths depend on the exact prefixes the member classes write.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.Globalization;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Metadata
{
    /// <summary>
    /// Root of the geometry hierarchy; the concrete subclass and its dimension are identified by
    /// the WkbGeoType value that Type returns.
    /// </summary>
    public abstract class Geometry
    {
        public abstract WkbGeoType Type { get; }
    }

    /// <summary>
    /// One coordinate tuple with value equality; Z and M are optional, and a null means that
    /// dimension is absent.
    /// </summary>
    public class GeoPoint
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double? Z { get; set; }
        public double? M { get; set; }

        /// <summary>
        /// Delegates to the == operator; `as` yields null for any object that is not a GeoPoint,
        /// and == then returns false because this is never null.
        /// </summary>
        public override bool Equals(object obj)
        {
            return this == obj as GeoPoint;
        }

        /// <summary>
        /// XORs the hashes of the components that are present, using the same components that ==
        /// compares, so points that compare equal always produce equal hash codes.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = X.GetHashCode() ^ Y.GetHashCode();

            if (Z.HasValue)
                hashCode = hashCode ^ Z.Value.GetHashCode();

            if (M.HasValue)
                hashCode = hashCode ^ M.Value.GetHashCode();

            return hashCode;
        }

        /// <summary>
        /// Writes the components separated by single spaces, using the invariant culture so the
        /// decimal separator is always a dot; for example X=1.5, Y=2, Z=3 gives "1.5 2 3".
        /// </summary>
        public override string ToString()
        {
            string ret = string.Empty;

            if (Z.HasValue && M.HasValue)
                ret = string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", X, Y, Z.Value, M.Value);
            else if (Z.HasValue)
                ret = string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", X, Y, Z.Value);
            else if (M.HasValue)
                ret = string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", X, Y, M.Value);
            else
                ret = string.Format(CultureInfo.InvariantCulture, "{0} {1}", X, Y);

            return ret;
        }

        /// <summary>
        /// Null-aware value comparison; ReferenceEquals returns true when both are null or both are
        /// the same instance.
        /// </summary>
        public static bool operator ==(GeoPoint a, GeoPoint b)
        {
            if (ReferenceEquals(a, b))
                return true;

            // The casts to object make these null tests use reference comparison instead of
            // calling this operator recursively.
            if ((object)a == null || (object)b == null)
                return false;

            // Doubles are compared exactly, and lifted nullable comparison treats two nulls as
            // equal but null and a value as different; for example (1,2,Z=null) and (1,2,Z=0) are
            // not equal.
            return a.X == b.X && a.Y == b.Y && a.Z == b.Z && a.M == b.M;
        }

        public static bool operator !=(GeoPoint a, GeoPoint b)
        {
            return !(a == b);
        }
    }

    /// <summary>
    /// One ring of a polygon, rendered as a parenthesised list of its points joined by a comma and
    /// a space, for example "(0 0, 1 0, 0 0)"; an empty Points array gives "()".
    /// </summary>
    public class LinearRing
    {
        public GeoPoint[] Points { get; set; }

        public override string ToString()
        {
            StringBuilder ret = new StringBuilder();
            ret.Append("(");
            for (int i = 0; i < Points.Length; i++)
            {
                // The first point is written without a leading separator, and every later point is
                // prefixed with ", ".
                if (i == 0)
                    ret.Append(Points[0].ToString());
                else
                    ret.AppendFormat(CultureInfo.InvariantCulture, ", {0}", Points[i]);
            }
            ret.Append(")");
            return ret.ToString();
        }
    }

    #region Point

    /// <summary>
    /// Two-dimensional point geometry; the constructor used decides IsEmpty, and the parameterless
    /// one leaves P null and marks the point empty.
    /// </summary>
    public class Point2D : Geometry
    {
        public override WkbGeoType Type
        {
            get { return WkbGeoType.WkbPoint; }
        }

        public Point2D(GeoPoint p)
        {
            P = p;
            IsEmpty = false;
        }

        public Point2D()
        {
            P = null;
            IsEmpty = true;
        }

        public GeoPoint P { get; set; }
        public bool IsEmpty { get; set; }

        public override string ToString()
        {
            // The empty form is "POINT EMPTY"; otherwise P supplies the coordinate text, for
            // example "POINT (1 2)". MultiPoint relies on the "POINT" keyword being exactly five
            // characters.
            return IsEmpty ? "POINT EMPTY" : string.Format("POINT ({0})", P);
        }
    }

    /// <summary>
    /// Constructors are not inherited, so the implicit constructor runs Point2D(), leaving P null
    /// and IsEmpty true until the caller assigns them.
    /// </summary>
    public class PointZ : Point2D
    {
        public override WkbGeoType Type
        {
            get { return WkbGeoType.WkbPointZ; }
        }

        public override string ToString()
        {
            // IsEmpty is not consulted, so P is expected to be set; MultiPointZ removes the
            // seven-character "POINT Z" prefix from this text.
            return string.Format("POINT Z ({0})", P);
        }
    }

    public class PointM : Point2D
    {
        public override WkbGeoType Type
        {
            get { return WkbGeoType.WkbPointM; }
        }

        public override string ToString()
        {
            // The prefix "POINT M" is seven characters, which is the length MultiPointM cuts off.
            return string.Format("POINT M ({0})", P);
        }
    }
    public class PointZM : Point2D
    {
        public override WkbGeoType Type
        {
            get { return WkbGeoType.WkbPointZM; }
        }

        public override string ToString()
        {
            // The prefix "POINT ZM" is eight characters, which is the length MultiPointZM cuts
            // off.
            return string.Format("POINT ZM ({0})", P);
        }

    }
    #endregion

    #region Linestring
    /// <summary>
    /// There is no constructor, so Points starts null and IsEmpty starts false; Points must be
    /// assigned before a non-empty instance is rendered.
    /// </summary>
    public class LineString : Geometry
    {
        public override WkbGeoType Type
        {
            get { return WkbGeoType.WkbLineString; }
        }

        public GeoPoint[] Points { get; set; }
        public bool IsEmpty { get; set; }

        public override string ToString()
        {
            if (IsEmpty)
                return "LINESTRING EMPTY";
            else
            {
                String text = "LINESTRING (";
                // Points are joined with a bare comma, with no space after it, unlike LinearRing;
                // for example "LINESTRING (1 2,3 4)".
                for (int i = 0; i < Points.Length; i++)
                {
                    if (i == 0)
                        text += Points[0].ToString();
                    else
                        text += String.Format(",{0}", Points[i]);
                }
                return text + ")";
            }
        }
    }

    /// <summary>
    /// Renders with the "LINESTRING Z" keyword and does not check IsEmpty; MultiLineStringZ strips
    /// that twelve-character keyword.
    /// </summary>
    public class LineStringZ : LineString
    {
        public override WkbGeoType Type
        {
            get { return WkbGeoType.WkbLineStringZ; }
        }

        public override string ToString()
        {
            String text = "LINESTRING Z (";
            for (int i = 0; i < Points.Length; i++)
            {
                if (i == 0)
                    text += Points[0].ToString();
                else
                    text += String.Format(",{0}", Points[i]);
            }
            return text + ")";
        }
    }

    /// <summary>
    /// Same as LineStringZ but with the "LINESTRING M" keyword, which is also twelve characters
    /// long.
    /// </summary>
    public class LineStringM : LineString
    {
        public override WkbGeoType Type
        {
            get { return WkbGeoType.WkbLineStringM; }
        }

        public override string ToString()
        {
            String text = "LINESTRING M (";
            for (int i = 0; i < Points.Length; i++)
            {
                if (i == 0)
                    text += Points[0].ToString();
                else
                    text += String.Format(",{0}", Points[i]);
            }
            return text + ")";
        }

    }

    /// <summary>
    /// Uses the thirteen-character "LINESTRING ZM" keyword, which MultiLineStringZM strips.
    /// </summary>
    public class LineStringZM : LineString
    {
        public override WkbGeoType Type
        {
            get { return WkbGeoType.WkbLineStringZM; }
        }

        public override string ToString()
        {
            String text = "LINESTRING ZM (";
            for (int i = 0; i < Points.Length; i++)
            {
                if (i == 0)
                    text += Points[0].ToString();
                else
                    text += String.Format(",{0}", Points[i]);
            }
            return text + ")";
        }

    }
    #endregion

    #region Polygon
    /// <summary>
    /// Starts with no rings and IsEmpty true, so callers must both fill Rings and clear IsEmpty to
    /// get ring text instead of "POLYGON EMPTY".
    /// </summary>
    public class Polygon : Geometry
    {
        public override WkbGeoType Type
        {
            get { return WkbGeoType.WkbPolygon; }
        }
        public Polygon()
        {
            Rings = new LinearRing[0];
            IsEmpty = true;
        }

        public LinearRing[] Rings { get; set; }
        public bool IsEmpty { get; set; }

        public override string ToString()
        {
            if (IsEmpty)
                return "POLYGON EMPTY";
            else
            {
                String text = "POLYGON (";
                // The null-conditional call makes a null first ring contribute nothing, and
                // String.Format renders a later null ring as an empty string after its comma.
                for (int i = 0; i < Rings.Length; i++)
                {
                    if (i == 0)
                        text += Rings[0]?.ToString();
                    else
                        text += String.Format(",{0}", Rings[i]);
                }
                return text + ")";
            }
        }

    }

    /// <summary>
    /// Polygon variants inherit the empty-ring default, but their ToString ignores IsEmpty, so a
    /// fresh instance renders "POLYGON Z ()".
    /// </summary>
    public class PolygonZ : Polygon
    {
        public override WkbGeoType Type
        {
            get { return WkbGeoType.WkbPolygonZ; }
        }

        public override string ToString()
        {
            String text = "POLYGON Z (";
            for (int i = 0; i < Rings.Length; i++)
            {
                if (i == 0)
                    text += Rings[0]?.ToString();
                else
                    text += String.Format(",{0}", Rings[i]);
            }
            return text + ")";
        }
    }

    public class PolygonM : Polygon
    {
        public override WkbGeoType Type
        {
            get { return WkbGeoType.WkbPolygonM; }
        }

        public override string ToString()
        {
            String text = "POLYGON M (";
            for (int i = 0; i < Rings.Length; i++)
            {
                if (i == 0)
                    text += Rings[0]?.ToString();
                else
                    text += String.Format(",{0}", Rings[i]);
            }
            return text + ")";
        }

    }

    public class PolygonZM : Polygon
    {
        public override WkbGeoType Type
        {
            get { return WkbGeoType.WkbPolygonZM; }
        }

        public override string ToString()
        {
            String text = "POLYGON ZM (";
            for (int i = 0; i < Rings.Length; i++)
            {
                if (i == 0)
                    text += Rings[0]?.ToString();
                else
                    text += String.Format(",{0}", Rings[i]);
            }
            return text + ")";
        }

    }
    #endregion

    #region MultiPoint

    /// <summary>
    /// Starts as an empty collection with IsEmpty true; Points holds the member points, each of
    /// which renders its own text.
    /// </summary>
    public class MultiPoint : Geometry
    {
        public override WkbGeoType Type
        {
            get { return WkbGeoType.WkbMultiPoint; }
        }

        public MultiPoint()
        {
            Points = new Point2D[0];
            IsEmpty = true;
        }

        public Point2D[] Points { get; set; }
        public bool IsEmpty { get; set; }

        public override string ToString()
        {
            if (IsEmpty)
                return "MULTIPOINT EMPTY";
            else
            {
                String text = "MULTIPOINT (";
                // Each member's text has its keyword removed: "POINT (1 2)" becomes " (1 2)" after
                // Substring(5), then "(1 2)" after Trim, then "1 2" after trimming the
                // parentheses, giving for example "MULTIPOINT (1 2,3 4)". An empty member point
                // contributes "EMPTY".
                for (int i = 0; i < Points.Length; i++)
                {
                    if (i == 0)
                        text += Points[0].ToString().Substring(5).Trim().Trim('(', ')');
                    else
                        text += String.Format(",{0}", Points[i].ToString().Substring(5).Trim().Trim('(', ')'));
                }
                return text + ")";
            }
        }

    }

    /// <summary>
    /// Has no constructor, so Points is null until assigned, and ToString dereferences it.
    /// </summary>
    public class MultiPointZ : Geometry
    {
        public override WkbGeoType Type
        {
            get { return WkbGeoType.WkbMultiPointZ; }
        }

        public override string ToString()
        {
            string text = "MULTIPOINT Z (";
            for (int i = 0; i < Points.Length; i++)
            {
                if (i == 0)
                    text += Points[0].ToString().Substring(7).Trim().Trim('(', ')');
                else
                    text += String.Format(",{0}", Points[i].ToString().Substring(7).Trim('(', ')', ' '));
            }

            return text + ")";
        }
        public PointZ[] Points { get; set; }
    }

    public class MultiPointM : Geometry
    {
        public override WkbGeoType Type
        {
            get { return WkbGeoType.WkbMultiPointM; }
        }

        public override string ToString()
        {
            string text = "MULTIPOINT M (";
            for (int i = 0; i < Points.Length; i++)
            {
                if (i == 0)
                    text += Points[0].ToString().Substring(7).Trim().Trim('(', ')', ' ');
                else
                    text += String.Format(",{0}", Points[i].ToString().Substring(7).Trim('(', ')', ' '));
            }

            return text + ")";
        }

        public PointM[] Points { get; set; }
    }

    public class MultiPointZM : Geometry
    {
        public override WkbGeoType Type
        {
            get { return WkbGeoType.WkbMultiPointZM; }
        }

        public override string ToString()
        {
            string text = "MULTIPOINT ZM (";
            // Substring(8) removes "POINT ZM", and a single Trim call strips the parentheses and
            // spaces together; for example "POINT ZM (1 2 3 4)" becomes "1 2 3 4".
            for (int i = 0; i < Points.Length; i++)
            {
                if (i == 0)
                    text += Points[0].ToString().Substring(8).Trim('(', ')', ' ');
                else
                    text += String.Format(",{0}", Points[i].ToString().Substring(8).Trim('(', ')', ' '));
            }
            return text + ")";
        }
        public PointZM[] Points { get; set; }
    }

    #endregion

    #region MultiLineString

    /// <summary>
    /// Starts with an empty LineString array and IsEmpty true; each member keeps its own
    /// parentheses in the output.
    /// </summary>
    public class MultiLineString : Geometry
    {
        public override WkbGeoType Type
        {
            get { return WkbGeoType.WkbMultiLineString; }
        }

        public MultiLineString()
        {
            LineString = new LineString[0];
            IsEmpty = true;
        }

        public LineString[] LineString { get; set; }
        public bool IsEmpty { get; set; }

        public override string ToString()
        {
            if (IsEmpty)
                return "MULTILINESTRING EMPTY";
            else
            {
                String text = "MULTILINESTRING (";
                // Substring(10) removes "LINESTRING" and Trim removes the space, so "LINESTRING (1
                // 2,3 4)" becomes "(1 2,3 4)", giving for example "MULTILINESTRING ((1 2,3 4),(5
                // 6,7 8))". An empty member contributes "EMPTY".
                for (int i = 0; i < LineString.Length; i++)
                {
                    if (i == 0)
                        text += LineString[0].ToString().Substring(10).Trim();
                    else
                        text += String.Format(",{0}", LineString[i].ToString().Substring(10).Trim());
                }
                return text + ")";
            }
        }
    }

    /// <summary>
    /// Has no constructor, so the LineString array must be assigned before ToString is called.
    /// </summary>
    public class MultiLineStringZ : Geometry
    {
        public override WkbGeoType Type
        {
            get { return WkbGeoType.WkbMultiLineStringZ; }
        }

        public override string ToString()
        {
            string text = "MULTILINESTRING Z (";
            // Substring(12) removes the "LINESTRING Z" keyword that LineStringZ writes, leaving
            // each member's parenthesised point list.
            for (int i = 0; i < LineString.Length; i++)
            {
                if (i == 0)
                    text += LineString[0].ToString().Substring(12).Trim();
                else
                    text += String.Format(",{0}", LineString[i].ToString().Substring(12)).Trim();
            }
            return text + ")";
        }
        public LineStringZ[] LineString { get; set; }
    }

    public class MultiLineStringM : Geometry
    {
        public override WkbGeoType Type
        {
            get { return WkbGeoType.WkbMultiLineStringM; }
        }

        public override string ToString()
        {
            string text = "MULTILINESTRING M (";
            // Substring(12) removes the "LINESTRING M" keyword that LineStringM writes.
            for (int i = 0; i < LineString.Length; i++)
            {
                if (i == 0)
                    text += LineString[0].ToString().Substring(12).Trim();
                else
                    text += String.Format(",{0}", LineString[i].ToString().Substring(12)).Trim();
            }
            return text + ")";
        }

        public LineStringM[] LineString { get; set; }
    }

    public class MultiLineStringZM : Geometry
    {
        public override WkbGeoType Type
        {
            get { return WkbGeoType.WkbMultiLineStringZM; }
        }

        public override string ToString()
        {
            string text = "MULTILINESTRING ZM (";
            // Substring(13) removes the "LINESTRING ZM" keyword that LineStringZM writes.
            for (int i = 0; i < LineString.Length; i++)
            {
                if (i == 0)
                    text += LineString[0].ToString().Substring(13).Trim();
                else
                    text += String.Format(",{0}", LineString[i].ToString().Substring(13).Trim());
            }
            return text + ")";
        }
        public LineStringZM[] LineString { get; set; }
    }

    #endregion

    #region MultiPolygon

    /// <summary>
    /// Starts with no polygons and IsEmpty true; each member polygon must itself be non-empty, or
    /// it contributes "EMPTY" in place of its rings.
    /// </summary>
    public class MultiPolygon : Geometry
    {
        public override WkbGeoType Type
        {
            get { return WkbGeoType.WkbMultiPolygon; }
        }

        public MultiPolygon()
        {
            Polygons = new Polygon[0];
            IsEmpty = true;
        }

        public Polygon[] Polygons { get; set; }
        public bool IsEmpty { get; set; }

        public override string ToString()
        {
            if (IsEmpty)
                return "MULTIPOLYGON EMPTY";
            else
            {
                String text = "MULTIPOLYGON (";
                // Substring(7) removes "POLYGON", so "POLYGON ((0 0, 1 0, 0 0))" becomes "((0 0, 1
                // 0, 0 0))" after Trim, and the members are joined with commas inside the outer
                // parentheses.
                for (int i = 0; i < Polygons.Length; i++)
                {
                    if (i == 0)
                        text += Polygons[0].ToString().Substring(7).Trim();
                    else
                        text += String.Format(",{0}", Polygons[i].ToString().Substring(7)).Trim();
                }
                return text + ")";
            }
        }
    }

    /// <summary>
    /// Has no constructor, so Polygons is null until assigned.
    /// </summary>
    public class MultiPolygonZ : Geometry
    {
        public override WkbGeoType Type
        {
            get { return WkbGeoType.WkbMultiPolygonZ; }
        }

        public override string ToString()
        {
            string text = "MULTIPOLYGON Z (";
            // Substring(9) removes the "POLYGON Z" keyword that PolygonZ writes, leaving its ring
            // list.
            for (int i = 0; i < Polygons.Length; i++)
            {
                if (i == 0)
                    text += Polygons[0].ToString().Substring(9).Trim();
                else
                    text += String.Format(",{0}", Polygons[i].ToString().Substring(9)).Trim();
            }
            return text + ")";
        }
        public PolygonZ[] Polygons { get; set; }
    }

    public class MultiPolygonM : Geometry
    {
        public override WkbGeoType Type
        {
            get { return WkbGeoType.WkbMultiPolygonM; }
        }

        public override string ToString()
        {
            string text = "MULTIPOLYGON M (";
            // Substring(9) removes the "POLYGON M" keyword that PolygonM writes.
            for (int i = 0; i < Polygons.Length; i++)
            {
                if (i == 0)
                    text += Polygons[0].ToString().Substring(9).Trim();
                else
                    text += String.Format(",{0}", Polygons[i].ToString().Substring(9)).Trim();
            }
            return text + ")";
        }

        public PolygonM[] Polygons { get; set; }
    }
    public class MultiPolygonZM : Geometry
    {
        public override WkbGeoType Type
        {
            get { return WkbGeoType.WkbMultiPolygonZM; }
        }

        public override string ToString()
        {
            string text = "MULTIPOLYGON ZM (";
            // Substring(10) removes the "POLYGON ZM" keyword that PolygonZM writes.
            for (int i = 0; i < Polygons.Length; i++)
            {
                if (i == 0)
                    text += Polygons[0].ToString().Substring(10).Trim();
                else
                    text += String.Format(",{0}", Polygons[i].ToString().Substring(10)).Trim();
            }
            return text + ")";
        }
        public PolygonZM[] Polygons { get; set; }
    }
    #endregion

}
