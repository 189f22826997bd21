using System;

namespace Obnevio.Mobile.Core.Util
{
    /// <summary>
    /// Works out sunrise and sunset with the NOAA solar equations (equation of time and solar
    /// declination from the fractional year), using the standard 90.833 degree zenith that allows
    /// for refraction and the sun's radius. Accurate to about a minute away from the poles.
    /// </summary>
    public class TwilightUtil
    {
        private const double SunriseZenith = 90.833;

        /// <summary>
        /// Sun times on date at latitude/longitude (degrees, north and east positive), given in
        /// the local time that is utcOffsetHours ahead of UTC. Where the sun does not rise that day
        /// sunrise is the end of the day and sunset its start; where it does not set, sunrise is
        /// the start of the day and sunset its end.
        /// </summary>
        public SunAndMoonData GetData(DateTime date, double latitude, double longitude, double utcOffsetHours)
        {
            var day = date.Date;
            double gamma = 2 * Math.PI / (DateTime.IsLeapYear(day.Year) ? 366 : 365) * (day.DayOfYear - 1);

            double equationOfTime = 229.18 * (0.000075 + 0.001868 * Math.Cos(gamma) - 0.032077 * Math.Sin(gamma)
                - 0.014615 * Math.Cos(2 * gamma) - 0.040849 * Math.Sin(2 * gamma));
            double declination = 0.006918 - 0.399912 * Math.Cos(gamma) + 0.070257 * Math.Sin(gamma)
                - 0.006758 * Math.Cos(2 * gamma) + 0.000907 * Math.Sin(2 * gamma)
                - 0.002697 * Math.Cos(3 * gamma) + 0.00148 * Math.Sin(3 * gamma);

            double latitudeRad = ToRadians(latitude);
            double cosHourAngle = Math.Cos(ToRadians(SunriseZenith)) / (Math.Cos(latitudeRad) * Math.Cos(declination))
                - Math.Tan(latitudeRad) * Math.Tan(declination);

            if (cosHourAngle > 1)
            {
                // Polar night: the sun stays below the horizon all day.
                return new SunAndMoonData { SunRise = day.AddDays(1), SunSet = day };
            }
            if (cosHourAngle < -1)
            {
                // Midnight sun: the sun stays above the horizon all day.
                return new SunAndMoonData { SunRise = day, SunSet = day.AddDays(1).AddTicks(-1) };
            }

            double hourAngle = ToDegrees(Math.Acos(cosHourAngle));
            // Minutes after UTC midnight.
            double sunriseUtc = 720 - 4 * (longitude + hourAngle) - equationOfTime;
            double sunsetUtc = 720 - 4 * (longitude - hourAngle) - equationOfTime;

            return new SunAndMoonData
            {
                SunRise = day.AddMinutes(sunriseUtc + utcOffsetHours * 60),
                SunSet = day.AddMinutes(sunsetUtc + utcOffsetHours * 60)
            };
        }

        private static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180;
        }

        private static double ToDegrees(double radians)
        {
            return radians * 180 / Math.PI;
        }
    }
}
