/*
 * Maps date-format patterns between three notations by fixed lookup tables: a lowercase source
 * notation, .NET custom format strings and Moment.js tokens. Unknown input falls back to a
 * month/day/four-digit-year pattern in each direction. The twelve listed patterns round-trip
 * through the Moment.js conversion and its inverse.
 */
namespace Obnevio.Mobile.Core.Util
{
    public class FormsDateTimeFormatConverter
    {
        /// <summary>
        /// This function formats the original date time string in Java Client/WebClient to 
        /// to WebClients version.
        /// </summary>
        /// <param name="format">Original Java Client/WebClient date time string.</param>
        /// <returns></returns>
        public static string ConvertDateTimeToCSVersion(string format)
        {
            // In the source notation, "yy" is a four-digit year, "y" is two digits and "M" is an
            // abbreviated month name. So "mm/dd/yy" becomes "MM/dd/yyyy" and "dd-M-y" becomes
            // "dd-MMM-yy". Months must be upper-case in .NET, where "mm" means minutes.
            switch (format)
            {
                case "m/d/yy":
                    return "M/d/yyyy";
                case "m/d/y":
                    return "M/d/yy";
                case "mm/dd/y":
                    return "MM/dd/yy";
                case "mm/dd/yy":
                    return "MM/dd/yyyy";
                case "dd/mm/yy":
                    return "dd/MM/yyyy";
                case "y/mm/dd":
                    return "yy/MM/dd";
                case "yy-mm-dd":
                    return "yyyy-MM-dd";
                case "dd-M-y":
                    return "dd-MMM-yy";
                case "yy/m/d":
                    return "yyyy/M/d";
                case "d/m/yy":
                    return "d/M/yyyy";
                case "d.m.yy":
                    return "d.M.yyyy";
                case "dd/mm/y":
                    return "dd/MM/yy";
                default:
                    return "MM/dd/yyyy";
            }
        }

        /// <summary>
        /// This function formats the original date time string in Java Client/WebClient to 
        /// to display on Forms client
        /// </summary>
        /// <param name="format">Original Java Client/WebClient date time string.</param>
        /// <returns></returns>
        public static string ConvertDateTimeToMomentVersion(string format)
        {
            // Moment.js needs upper-case "D" for day of month and "YYYY" for year, so "mm/dd/yy"
            // becomes "MM/DD/YYYY".
            switch (format)
            {
                case "m/d/yy":
                    return "M/D/YYYY";
                case "m/d/y":
                    return "M/D/YY";
                case "mm/dd/y":
                    return "MM/DD/YY";
                case "mm/dd/yy":
                    return "MM/DD/YYYY";
                case "dd/mm/yy":
                    return "DD/MM/YYYY";
                case "y/mm/dd":
                    return "YY/MM/DD";
                case "yy-mm-dd":
                    return
                        "YYYY-MM-DD";
                case "dd-M-y":
                    return "DD-MMM-YY";
                case "yy/m/d":
                    return "YYYY/M/D";
                case "d/m/yy":
                    return "D/M/YYYY";
                case "d.m.yy":
                    return "D.M.YYYY";
                case "dd/mm/y":
                    return "DD/MM/YY";
                default:
                    return "MM/DD/YYYY";
            }
        }

        /// <summary>
        /// This function format the date time anbout.js version to WebClient version.
        /// </summary>
        /// <param name="format">Date time format in anbout.</param>
        /// <returns></returns>
        public static string ConvertMomentToOriginalVersion(string format)
        {
            // The exact inverse of ConvertDateTimeToMomentVersion, including its fallback pairing.
            switch (format)
            {
                case "M/D/YYYY":
                    return "m/d/yy";
                case "M/D/YY":
                    return "m/d/y";
                case "MM/DD/YY":
                    return "mm/dd/y";
                case "MM/DD/YYYY":
                    return "mm/dd/yy";
                case "DD/MM/YYYY":
                    return "dd/mm/yy";
                case "YY/MM/DD":
                    return "y/mm/dd";
                case "YYYY-MM-DD":
                    return "yy-mm-dd";
                case "DD-MMM-YY":
                    return "dd-M-y";
                case "YYYY/M/D":
                    return "yy/m/d";
                case "D/M/YYYY":
                    return "d/m/yy";
                case "D.M.YYYY":
                    return "d.m.yy";
                case "DD/MM/YY":
                    return "dd/mm/y";
                default:
                    return "mm/dd/yy";
            }
        }
    }
}
