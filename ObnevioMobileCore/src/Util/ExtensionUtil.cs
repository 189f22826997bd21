/*
 * General extension helpers. They cover a non-negative modulo, file-name sanitising, URL-encoding
 * the file-name part of a path, creating nested folders through an MvvmCross file store, localised
 * size and relative-time text, XML escaping and array slicing. EncodePathToUrl and the oldest
 * branch of GetTimeSpanString resolve services from Mvx.IoCProvider, so the container must be
 * initialised before they run.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Resources;
using MvvmCross.Plugin.File;
using MvvmCross;

namespace Obnevio.Mobile.Core.Util
{
    public static class ExtensionUtil
    {
        /// <summary>
        /// Modulo operator which return positive int
        /// </summary>
        /// <param name="x"></param>
        /// <param name="m"></param>
        /// <returns></returns>
        public static int PositiveMod(this int x, int m)
        {
            // C# % keeps the sign of x. For example, -1 % 4 is -1, and adding m gives 3.
            int r = x % m;
            return r < 0 ? r + m : r;
        }

        /// <summary>
        /// Remove char which is illegal for file path or file name
        /// </summary>
        /// <param name="input">Input string</param>
        /// <returns>Output string</returns>
        public static string RemoveIllegalFileNameChar(this string input)
        {
            // Builds an alternation regex from every platform-invalid file-name character,
            // escaped, and replaces each match with "_".
            var illegalRegexBuilder = new StringBuilder();
            var invalidChars = System.IO.Path.GetInvalidFileNameChars();
            foreach (var invalidChar in invalidChars)
            {
                illegalRegexBuilder.Append(Regex.Escape(invalidChar.ToString()) + "|");
            }
            // Removes the trailing "|". Without this, the pattern would end in an empty
            // alternative that matches at every position.
            illegalRegexBuilder.Remove(illegalRegexBuilder.Length - 1, 1);
            return Regex.Replace(input, illegalRegexBuilder.ToString(), "_");
        }

        /// <summary>
        /// Only the segment after the last separator is encoded, and the directory prefix is kept
        /// verbatim. For example, "docs/my file.pdf" keeps "docs/" and encodes "my file.pdf".
        /// </summary>
        public static string EncodePathToUrl(this string path)
        {
            var fileName = Path.GetFileName(path);
            var stringUtil = Mvx.IoCProvider.Resolve<IStringUtil>();
            var encodedFileName = stringUtil.UrlEncode(fileName);
            return path.Substring(0, path.Length - fileName.Length) + encodedFileName;
        }

        /// <summary>
        /// Creates each ancestor folder in turn but never the last segment, which is treated as a
        /// file name. "a/b/c.txt" creates "a" and "a/b". A path with a trailing slash still creates
        /// its final folder, because its last part is empty.
        /// </summary>
        public static void EnsureFolderExistsRecursive(this IMvxFileStore fileStore, string folder)
        {
            char[] delimiters = new[] { '/', '\\' };
            var parts = folder.Split(delimiters);
            var subfolders = new List<string>();
            for (var i = 0; i < (parts.Length - 1); i++)
            {
                subfolders.Add(parts[i]);
                var pathSoFar = Path.Combine(subfolders.ToArray());
                fileStore.EnsureFolderExists(pathSoFar);
            }
        }

        /// <summary>
        /// Below 1024 the text is the "less than 1 KB" string. Below 1 MiB the value is divided by
        /// 1024, so "1536" shows 1.5 KB. MB is used below 1024*1024*1000 and GB above that, each
        /// rounded to two places. Unparseable text gets the unknown-size string.
        /// </summary>
        public static string FormatFileSize(this string length)
        {
            double size = 0;
            if (double.TryParse(length, out size))
            {
                if (size < 1024)
                {
                    return Strings.UI_LESS_1KB;
                }
                else if (size < (1024 * 1024))
                {
                    return string.Format(Strings.UI_SIZE_KB, Math.Round(size / 1024, 2));
                }
                else if (size < (1024 * 1024 * 1000))
                {
                    return string.Format(Strings.UI_SIZE_MB, Math.Round(size / (1024 * 1024), 2));
                }
                else
                {
                    return string.Format(Strings.UI_SIZE_GB, Math.Round(size / (1024 * 1024 * 1000), 2));
                }
            }
            return Strings.UI_UNKNOWN_SIZE;
        }

        public static string GetTimeSpanString(this DateTime lastDate)
        {
            var now = DateTime.Now;
            // A future lastDate gives a negative diff and therefore falls into the first branch.
            var diff = now - lastDate;
            string str;
            //Less than an min
            if (diff < TimeSpan.FromMinutes(1))
            {
                str = Strings.UI_DATE_LESS_THAN_A_MINIUTE_AGO;
            }
            //Less than 2 mins
            else if (diff < TimeSpan.FromMinutes(2))
            {
                str = Strings.UI_DATE_A_MINUTE_AGO;
            }
            //Less than an hour
            else if (diff < TimeSpan.FromHours(1))
            {
                // diff.Minutes is only the minutes component, which equals the total minutes here
                // because diff is under an hour.
                str = string.Format(Strings.UI_DATE_MINUTES_AGO, diff.Minutes);
            }
            //Less than 2 hours
            else if (diff < TimeSpan.FromHours(2))
            {
                str = Strings.UI_DATE_AN_HOUR_AGO;
            }
            //Less than a day
            else if (diff < TimeSpan.FromDays(1))
            {
                // diff.Hours equals the total hours here because diff is under a day.
                str = string.Format(Strings.UI_DATE_HOURS_AGO, diff.Hours);
            }
            //Yesterday
            else if ((now.Date - lastDate.Date) < TimeSpan.FromDays(2))
            {
                str = string.Format(Strings.UI_DATE_YESTERDAY);
            }
            else
            {
                str = Mvx.IoCProvider.Resolve<IDateTimeUtil>().FormatDate(lastDate);
            }

            return str;
        }

        public static string SizeSuffix(this Int64 value)
        {
            string[] SizeSuffixes = { "bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };
            if (value < 0) { return "-" + SizeSuffix(-value); }
            if (value == 0) { return "0 bytes"; }

            // The magnitude is the floor of log base 1024. 1536 gives mag 1, 1536 / 2^10 = 1.5,
            // and the text "1.5 KB".
            int mag = (int)Math.Log(value, 1024);
            decimal adjustedSize = (decimal)value / (1L << (mag * 10));

            return string.Format("{0:n1} {1}", adjustedSize, SizeSuffixes[mag]);
        }

        public static string EscapeXml(this string str)
        {
            // Null, empty and whitespace-only strings come back unchanged.
            if (string.IsNullOrWhiteSpace(str))
            {
                return str;
            }
            // "&" is replaced first, so the entities added by the later replacements are not
            // escaped a second time.
            return str
            .Replace("&", "&amp;")
            .Replace("<", "&lt;")
            .Replace(">", "&gt;")
            .Replace("\"", "&quot;")
            .Replace("'", "&apos;");
        }

        /// <summary>
        /// Copies from index to the end. An index equal to the length yields an empty array.
        /// </summary>
        public static T[] SubArray<T>(this T[] data, int index)
        {
            int length = data.Length - index;
            var result = new T[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }

        /// <summary>
        /// Returns a new array of exactly length elements starting at index.
        /// </summary>
        public static T[] SubArray<T>(this T[] data, int index, int length)
        {
            var result = new T[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }
    }
}
