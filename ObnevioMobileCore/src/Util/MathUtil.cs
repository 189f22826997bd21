/*
 * Static geometry and map helpers: projecting a point onto a line through the origin, picking a
 * map zoom level so a circle of given radius fits the screen, great-circle distance by the
 * haversine formula, and degree/radian conversion. The methods are independent except that the
 * haversine uses AngleToRadians, and both Earth-based methods assume a radius of 6372.8 km.
 */
using System;
using System.Linq;

namespace Obnevio.Mobile.Core.Util
{
    public static class MathUtil
    {
        /// <summary>
        /// Projects (x, y) onto the line y = ratio * x; ratio 0 gives the horizontal axis, and an
        /// infinite or NaN ratio gives the vertical axis.
        /// </summary>
        public static Tuple<double, double> GetProjectionPoint(double ratio, double x, double y)
        {
            if (ratio == 0)
            {
                return new Tuple<double, double>(x, 0);
            }
            else if (double.IsInfinity(ratio) || double.IsNaN(ratio))
            {
                return new Tuple<double, double>(0, y);
            }

            // For ratio 1 and point (2, 0): a = 2 / 2 = 1, b = 1, so the result is (1, 1).
            double a = (x + ratio * y) / (1 + ratio * ratio);
            double b = ratio * a;
            return new Tuple<double, double>(a, b);
        }

        /// <summary>
        /// Float version of the projection above, with the same special cases.
        /// </summary>
        public static Tuple<float, float> GetProjectionPoint(float ratio, float x, float y)
        {
            if (ratio == 0)
            {
                return new Tuple<float, float>(x, 0);
            }
            else if (double.IsInfinity(ratio) || double.IsNaN(ratio))
            {
                return new Tuple<float, float>(0, y);
            }

            float a = (x + ratio * y) / (1 + ratio * ratio);
            float b = ratio * a;
            return new Tuple<float, float>(a, b);
        }

        public static int CalculateZoomLevelToFitCircle(double radiusInKm, double screenWidth, double screenHeight)
        {
            double earthRadius = 6372.8;
            double screenMinInPixels = Math.Min(screenWidth, screenHeight);
            // Returns 0 for a non-positive screen size or radius, which also keeps the logarithm's
            // argument positive.
            if (screenMinInPixels <= 0 || radiusInKm <= 0)
            {
                return 0;
            }

            // The smaller screen side is used so the circle fits both ways; for 10 km on a 512 px
            // side, 6372.8 * π * 512 / 10 / 256 ≈ 4004, and log2 ≈ 11.97 rounds up to 12.
            return (int)Math.Ceiling(Math.Log((earthRadius * Math.PI * screenMinInPixels) / radiusInKm / 256, 2));
        }

        public static double CalculateHaversineInKm(double lat1, double lon1, double lat2, double lon2)
        {
            double earthRadius = 6372.8;

            double deltaLat = AngleToRadians(lat2 - lat1);
            double deltaLon = AngleToRadians(lon2 - lon1);
            lat1 = AngleToRadians(lat1);
            lat2 = AngleToRadians(lat2);

            // a is the haversine of the central angle, and c turns it into that angle in radians.
            double a = Math.Sin(deltaLat / 2) * Math.Sin(deltaLat / 2) + Math.Sin(deltaLon / 2) * Math.Sin(deltaLon / 2) * Math.Cos(lat1) * Math.Cos(lat2);
            double c = 2 * Math.Asin(Math.Sqrt(a));
            return earthRadius * c;
        }

        public static double AngleToRadians(double angle)
        {
            return Math.PI * angle / 180.0;
        }

        /// <summary>
        /// Extension form of AngleToRadians.
        /// </summary>
        public static double ToRadians(this double degrees)
        {
            return degrees * (Math.PI / 180);
        }

        public static double ToDegrees(this double radians)
        {
            return radians * (180 / Math.PI);
        }
    }
}
