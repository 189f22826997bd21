using System.Globalization;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Droid.Util
{
    /// <summary>
    /// The culture of the device's language setting, e.g. "fr-CA" for French (Canada). A locale
    /// .NET does not know falls back to its language alone, then to the invariant culture.
    /// </summary>
    public class CultureInfoUtil : ICultureInfoUtil
    {
        public CultureInfo GetCultureInfo()
        {
            var locale = Java.Util.Locale.Default;
            var language = locale?.Language;
            var country = locale?.Country;

            if (string.IsNullOrEmpty(language))
            {
                return CultureInfo.InvariantCulture;
            }

            // Java still reports a few retired ISO codes.
            switch (language)
            {
                case "in":
                    language = "id";
                    break;
                case "iw":
                    language = "he";
                    break;
                case "ji":
                    language = "yi";
                    break;
            }

            if (!string.IsNullOrEmpty(country))
            {
                try
                {
                    return new CultureInfo(language + "-" + country);
                }
                catch (CultureNotFoundException)
                {
                }
            }

            try
            {
                return new CultureInfo(language);
            }
            catch (CultureNotFoundException)
            {
                return CultureInfo.InvariantCulture;
            }
        }
    }
}
