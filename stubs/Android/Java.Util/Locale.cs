// Stands in for Mono.Android's Java.Util.Locale (a language and region), over CultureInfo.
using System.Globalization;
using Android.Runtime;

namespace Java.Util
{
    [Register ("java/util/Locale", DoNotGenerateAcw = true)]
    public sealed class Locale : Java.Lang.Object
    {
        public static readonly Locale English = new Locale ("en");
        public static readonly Locale Us = new Locale ("en", "US");
        public static readonly Locale Uk = new Locale ("en", "GB");
        public static readonly Locale German = new Locale ("de");
        public static readonly Locale Germany = new Locale ("de", "DE");
        public static readonly Locale French = new Locale ("fr");
        public static readonly Locale Root = new Locale ("");

        static Locale defaultLocale;

        public Locale (string language)
            : this (language, "")
        {
        }

        public Locale (string language, string country)
        {
            Language = (language ?? "").ToLowerInvariant ();
            Country = (country ?? "").ToUpperInvariant ();
        }

        public string Language { get; }
        public string Country { get; }
        public string Variant => "";
        public string DisplayLanguage => Culture ().Parent.DisplayName;
        public string DisplayName => Culture ().DisplayName;
        public string DisplayCountry => Country.Length == 0 ? "" : new RegionInfo (Country).DisplayName;
        public string ISO3Language => Culture ().ThreeLetterISOLanguageName;

        public static Locale Default {
            get {
                if (defaultLocale != null)
                    return defaultLocale;
                var culture = CultureInfo.CurrentCulture;
                string[] parts = culture.Name.Split ('-');
                return new Locale (parts [0], parts.Length > 1 ? parts [parts.Length - 1] : "");
            }
            set => defaultLocale = value;
        }

        /// <summary>
        /// The second subtag always becomes the country, so "zh-Hant-TW" gets country "HANT"; Java
        /// reads a script subtag separately.
        /// </summary>
        public static Locale ForLanguageTag (string languageTag)
        {
            string[] parts = (languageTag ?? "").Split ('-', '_');
            return new Locale (parts [0], parts.Length > 1 ? parts [1] : "");
        }

        /// <summary>
        /// A fixed list of four here; Java lists every locale the device has.
        /// </summary>
        public static Locale[] GetAvailableLocales () => new [] { Us, Uk, Germany, French };

        public string ToLanguageTag () => Country.Length == 0 ? Language : Language + "-" + Country;

        /// <summary>
        /// The locale argument is ignored here; Java names the language in that locale.
        /// </summary>
        public string GetDisplayLanguage (Locale locale) => DisplayLanguage;

        CultureInfo Culture ()
        {
            try {
                return CultureInfo.GetCultureInfo (ToLanguageTag ());
            } catch (CultureNotFoundException) {
                return CultureInfo.InvariantCulture;
            }
        }

        public override string ToString () => Country.Length == 0 ? Language : Language + "_" + Country;
        public override bool Equals (object obj) => obj is Locale other && other.ToString () == ToString ();
        public override int GetHashCode () => ToString ().GetHashCode ();
    }
}
