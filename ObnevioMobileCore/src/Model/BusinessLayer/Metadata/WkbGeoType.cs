/*
 * Uses the Well-Known Binary geometry numbering: base shapes are 1 to 6, and the Z, M and ZM
 * variants add 1000, 2000 and 3000. For example, 3003 % 1000 = 3 gives Polygon and 3003 / 1000 = 3
 * gives ZM.
 */
namespace Obnevio.Mobile.Core.Model.BusinessLayer.Metadata
{
    public enum WkbGeoType
    {
        WkbNone = 0,
        WkbPoint = 1,
        WkbLineString = 2,
        WkbPolygon = 3,
        WkbMultiPoint = 4,
        WkbMultiLineString = 5,
        WkbMultiPolygon = 6,
        WkbPointZ = 1001,
        WkbLineStringZ = 1002,
        WkbPolygonZ = 1003,
        WkbMultiPointZ = 1004,
        WkbMultiLineStringZ = 1005,
        WkbMultiPolygonZ = 1006,
        WkbPointM = 2001,
        WkbLineStringM = 2002,
        WkbPolygonM = 2003,
        WkbMultiPointM = 2004,
        WkbMultiLineStringM = 2005,
        WkbMultiPolygonM = 2006,
        WkbPointZM = 3001,
        WkbLineStringZM = 3002,
        WkbPolygonZM = 3003,
        WkbMultiPointZM = 3004,
        WkbMultiLineStringZM = 3005,
        WkbMultiPolygonZM = 3006,
    }
}
