/*
 * Holds one image processing profile, stored in SQLite: text generation language, auto-crop, color
 * conversion, compression and blur detection. Settings are stored as enum values or, for
 * GenerateText, as an index into the shared static AvailableLanguages list. Static option lists
 * give the localized labels in index order, so pickers can map a selected position straight back
 * to a setting. The Get...String methods, the summary properties and ToString turn the stored
 * settings back into display text.
 */
using System;
using System.Globalization;
using Obnevio.Mobile.Core.Resources; 
using SQLite;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    public class ProcessingProfile : IEntity
    {
        /// <summary>
        /// Looks up language display names in the LanguageNames resources embedded in this
        /// assembly.
        /// </summary>
        private static readonly ResourceManager ResourceManager = new ResourceManager(
            "Obnevio.Mobile.Core.Resources.LanguageNames",
            typeof(ProcessingProfile).GetTypeInfo().Assembly);

        /// <summary>
        /// The languages the profile editor offers; GenerateText is an index into this list, and
        /// entry 0 is the fallback for indexes out of range.
        /// </summary>
        private static List<string> _availableLanguages = new List<string> { "NONE", "ENGLISH" };

        /// <summary>
        /// The full catalog of language names; the class exposes it only through
        /// AllAvailableLanguages.
        /// </summary>
        private static List<string> _allAvailableLanguages = new List<string>
        {
            "NONE", "AFRIKAANS", "ALBANIAN", "AYMARA", 
            "BASQUE", "BEMBA", "BLACKFOOT", "BRETON",
            "BUGOTU", "BULGARIAN", "BYELORUSSIAN", "CATALAN",
            "CHAMORRO", "CHECHEN", "CHINESE SIMPLIFIED", "CHINESE TRADITIONAL",
            "CHUANA", "CORSICAN", "CROATIAN", "CROW",
            "CZECH", "DANISH", "DUTCH", "ENGLISH",
            "ESKIMO", "ESPERANTO", "ESTONIAN", "FAROESE",
            "FIJIAN", "FINNISH", "FRENCH", "FRISIAN",
            "FRIULIAN", "GAELIC(IRISH)", "GAELIC(SCOTTISH)", "GALICIAN",
            "GANDA", "GERMAN", "GREEK", "GUARANI",
            "HANI", "HAWAIIAN", "HUNGARIAN", "ICELANDIC",
            "IDO", "INDONESIAN", "INTERLINGUA", "ITALIAN",
            "JAPANESE", "KABARDIAN", "KASUB", "KAWA",
            "KIKUYU", "KONGO", "KOREAN", "KPELLE",
            "KURDISH", "LATIN", "LATVIAN", "LITHUANIAN",
            "LUBA", "LULE", "LUXEMBOURGIAN", "MACEDONIAN",
            "MALAGASY", "MALAY", "MALINKE", "MALTESE",
            "MAORI", "MAYAN", "MIAO", "MINANKABAW",
            "MOHAWK", "MOLDAVIAN", "NAHUATL", "NORTHERN SAMI",
            "NORWEGIAN", "NYANJA", "OCCIDENTAL", "OJIBWAY",
            "PAPIAMENTO", "PIDGIN", "POLISH", "PORTUGUESE",
            "PORTUGUESE(BRAZIL)", "PROVENCAL", "QUECHUA", "RHAETIC",
            "ROMANIAN", "ROMANY", "RUANDA", "RUNDI",
            "RUSSIAN", "SAMI", "SAMOAN", "SARDINIAN",
            "SERBIAN(CYRILLIC)", "SERBIAN(LATIN)", "SHONA", "SIOUX",
            "SLOVAK", "SLOVENIAN", "SOMALI", "SOTHO",
            "SOUTHERN SAMI", "SPANISH", "SUNDANESE", "SWAHILI",
            "SWAZI", "SWEDISH", "TAGALOG", "TAHITIAN",
            "TINPO", "TONGAN", "TUN", "TURKISH",
            "UKRAINIAN", "VISAYAN", "WELSH", "WEND",
            "WOLOF", "XHOSA", "ZAPOTEC", "ZULU"
        };

        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public bool CanDelete { get; set; }
        public AutoCrop AutoCrop { get; set; }
        public ColorConversion ColorConversion { get; set; }
        public int GenerateText { get; set; }
        public Compression Compression { get; set; }
        public BlurDetection BlurDetection { get; set; }
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// Shared by every profile, so swapping the list changes what each stored GenerateText
        /// index means. The setter ignores an empty list, so entry 0 always exists for fallbacks; a
        /// null value throws on value.Count.
        /// </summary>
        [Ignore]
        public static List<string> AvailableLanguages 
        { 
            get 
            {
                return _availableLanguages;
            }
            set
            {
                if(value.Count > 0)
                {
                    _availableLanguages = value;
                }
            }
        }

        /// <summary>
        /// Returns the field itself, not a copy, so changes made through it change the catalog for
        /// all callers.
        /// </summary>
        [Ignore]
        public static List<string> AllAvailableLanguages
        {
            get
            {
                return _allAvailableLanguages;
            }
        }

        /// <summary>
        /// Restores the two-entry default with a new list instance, so a list obtained earlier from
        /// the getter is left unchanged.
        /// </summary>
        public static void ResetAvailableLanguages()
        {
            _availableLanguages = new List<string>{ "NONE", "ENGLISH" };
        }

        /// <summary>
        /// Maps a language name to a resource key: "(" becomes "_", ")" is dropped and spaces
        /// become "_", so "GAELIC(IRISH)" becomes "GAELIC_IRISH" and "CHINESE SIMPLIFIED" becomes
        /// "CHINESE_SIMPLIFIED".
        /// </summary>
        private static string ConvertStringToResourceName(string input)
        {
            return input.Replace("(", "_").Replace(")", "").Replace(" ", "_");
        }

        /// <summary>
        /// Tries the current UI culture first, then en-US, and returns the input unchanged if
        /// neither has the key. A null input throws at ToUpper.
        /// </summary>
        private static string GetLanguageName(string input)
        {
            var resourceName = ConvertStringToResourceName(input.ToUpper());
            return ResourceManager.GetString(resourceName) ??
                   ResourceManager.GetString(resourceName, new CultureInfo("en-US")) ??
                   input;
        }
        
        /// <summary>
        /// The display names come in the same order as AvailableLanguages, so a picker position can
        /// be saved directly as GenerateText.
        /// </summary>
        public static List<string> GetGenerateTextOptions()
        {
            return AvailableLanguages.Select(GetLanguageName).ToList();
        }

        /// <summary>
        /// Example: with the two-entry default list, GenerateText 1 gives the display name for
        /// "ENGLISH", while 5 or -1 falls back to the name for "NONE".
        /// </summary>
        public string GetGenerateTextString()
        {
            if (GenerateText >= 0 && GenerateText < AvailableLanguages.Count)
            {
                return GetLanguageName(AvailableLanguages[GenerateText]);
            }
            return GetLanguageName(AvailableLanguages[0]);
        }

        /// <summary>
        /// Each new profile is stamped with the current UTC time, and its Id is that time's hash,
        /// so two profiles with the same CreateTime value get the same Id. Rows loaded from the
        /// database overwrite both values.
        /// </summary>
        public ProcessingProfile()
        {
            CreateTime = DateTime.UtcNow;
            Id = CreateTime.GetHashCode();
        }

        /// <summary>
        /// GetAutoCropString indexes this list by the enum's integer value, so the order must
        /// follow AutoCrop's values. A value outside 0 to 2 throws ArgumentOutOfRangeException
        /// there.
        /// </summary>
        public static List<string> GetAutoCropOptions()
        {
            return new List<string>
            {
                Strings.UI_PROFILE_NONE,
                Strings.UI_PROFILE_FLATPAGE,
                Strings.UI_PROFILE_BOOKPAGE,
            };
        }

        /// <summary>
        /// Same labels in the same order as GetAutoCropOptions, each paired with its description.
        /// </summary>
        public static List<KeyValuePair<string, string>> GetAutoCropOptionsWithDescription()
        {
            return new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(Strings.UI_PROFILE_NONE, Strings.UI_PROFILE_AUTOCROP_NONE_DES),
                new KeyValuePair<string, string>(Strings.UI_PROFILE_FLATPAGE, Strings.UI_PROFILE_FLATPAGE_DES),
                new KeyValuePair<string, string>(Strings.UI_PROFILE_BOOKPAGE, Strings.UI_PROFILE_BOOKPAGE_DES),
            };
        }

        /// <summary>
        /// Unlike AutoCropSummaryString, this has no fallback: an unexpected enum value throws
        /// here.
        /// </summary>
        public string GetAutoCropString()
        {
            return GetAutoCropOptions()[(int)AutoCrop];
        }

        /// <summary>
        /// Order must follow ColorConversion's integer values, because GetColorConversionString
        /// indexes by them.
        /// </summary>
        public static List<string> GetColorConversionOptions()
        {
            return new List<string>
            {
                Strings.UI_PROFILE_RETAIN_ORIGINAL_COLOR,
                Strings.UI_PROFILE_BLACK_AND_WHITE,
                Strings.UI_PROFILE_GRAYSCALE,
            };
        }

        /// <summary>
        /// An unexpected ColorConversion value throws ArgumentOutOfRangeException.
        /// </summary>
        public string GetColorConversionString()
        {
            return GetColorConversionOptions()[(int)ColorConversion];
        }

        /// <summary>
        /// Order must follow Compression's integer values, because GetCompressionString indexes by
        /// them.
        /// </summary>
        public static List<string> GetCompressionOptions()
        {
            return new List<string>
            {
                Strings.UI_PROFILE_NONE,
                Strings.UI_PROFILE_MEDIUM,
                Strings.UI_PROFILE_HIGH,
            };
        }

        /// <summary>
        /// Order must follow BlurDetection's integer values, because GetBlurDetectionString indexes
        /// by them.
        /// </summary>
        public static List<string> GetBlurDetectionOptions()
        {
            return new List<string>
            {
                Strings.UI_BLUR_DETECTION_NONE,
                Strings.UI_BLUR_DETECTION_WARNING,
                Strings.UI_BLUR_DETECTION_STRICT,
            };
        }

        /// <summary>
        /// Same labels and order as GetCompressionOptions, each paired with its description.
        /// </summary>
        public static List<KeyValuePair<string, string>> GetCompressionOptionsWithDescription()
        {
            return new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(Strings.UI_PROFILE_NONE, Strings.UI_PROFILE_COMPRESSION_NONE_DES),
                new KeyValuePair<string, string>(Strings.UI_PROFILE_MEDIUM, Strings.UI_PROFILE_COMPRESSION_MEDIUM_DES),
                new KeyValuePair<string, string>(Strings.UI_PROFILE_HIGH, Strings.UI_PROFILE_COMPRESSION_HIGH_DES),
            };
        }

        /// <summary>
        /// Same labels and order as GetBlurDetectionOptions, each paired with its description.
        /// </summary>
        public static List<KeyValuePair<string, string>> GetBlurDetectionOptionsWithDescription()
        {
            return new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(Strings.UI_BLUR_DETECTION_NONE, Strings.UI_PROFILE_BLUR_DETECTION_NONE_DES),
                new KeyValuePair<string, string>(Strings.UI_BLUR_DETECTION_WARNING, Strings.UI_PROFILE_BLUR_DETECTION_WARNING_DES),
                new KeyValuePair<string, string>(Strings.UI_BLUR_DETECTION_STRICT, Strings.UI_PROFILE_BLUR_DETECTION_STRICT_DES),
            };
        }

        /// <summary>
        /// An unexpected Compression value throws ArgumentOutOfRangeException.
        /// </summary>
        public string GetCompressionString()
        {
            return GetCompressionOptions()[(int)Compression];
        }

        /// <summary>
        /// An unexpected BlurDetection value throws ArgumentOutOfRangeException.
        /// </summary>
        public string GetBlurDetectionString()
        {
            return GetBlurDetectionOptions()[(int)BlurDetection];
        }

        /// <summary>
        /// Any value not listed falls back to the flat-page summary instead of throwing.
        /// </summary>
        public string AutoCropSummaryString
        {
            get
            {
                switch (this.AutoCrop)
                {
                    case AutoCrop.None:
                        return Strings.UI_PROFILE_NONE;
                    case AutoCrop.FlatPage:
                        return Strings.UI_PROFILE_FLATPAGE_SUMMARY;
                    case AutoCrop.BookPage:
                        return Strings.UI_PROFILE_BOOKPAGE_SUMMARY;
                    default:
                        return Strings.UI_PROFILE_FLATPAGE_SUMMARY;
                }
            }
        } 

        /// <summary>
        /// Any value not listed falls back to the grayscale summary.
        /// </summary>
        public string ColorConversionSummaryString
        {
            get
            {
                switch (this.ColorConversion)
                {
                    case ColorConversion.None:
                        return Strings.UI_PROFILE_NONE;
                    case ColorConversion.BlackAndWhite:
                        return Strings.UI_PROFILE_BLACK_AND_WHITE_SUMMARY;
                    case ColorConversion.GrayScale:
                        return Strings.UI_PROFILE_GRAYSCALE_SUMMARY;
                    default:
                        return Strings.UI_PROFILE_GRAYSCALE_SUMMARY;
                }
            }
        } 

        /// <summary>
        /// Any value not listed falls back to the high-compression summary.
        /// </summary>
        public string CompressionSummaryString
        {
            get
            {
                switch (this.Compression)
                {
                    case Compression.None:
                        return Strings.UI_PROFILE_NONE;
                    case Compression.Medium:
                        return Strings.UI_PROFILE_MEDIUM_SUMMARY;
                    case Compression.High:
                        return Strings.UI_PROFILE_HIGH_SUMMARY;
                    default:
                        return Strings.UI_PROFILE_HIGH_SUMMARY;
                }
            }
        } 

        /// <summary>
        /// Joins the summaries of the options that are switched on, or returns the configure prompt
        /// if none are. Like GetGenerateTextString, an out-of-range GenerateText falls back to entry 0.
        /// </summary>
        public override string ToString()
        {
            var result = new List<string>();
            
            // Compares the raw list entry, not its localized name, with "NONE". Summaries are
            // added in a fixed order (text, crop, color, compression), and blur detection never
            // shows up in the summary.
            if ((GenerateText >= 0 && GenerateText < AvailableLanguages.Count ? AvailableLanguages[GenerateText] : AvailableLanguages[0]) != "NONE")
            {
                result.Add(Strings.UI_PROFILE_GENERATE_TEXT_SUMMARY);
            }
            if (AutoCrop != AutoCrop.None)
            {
                result.Add(AutoCropSummaryString);
            }
            if (ColorConversion != ColorConversion.None)
            {
                result.Add(ColorConversionSummaryString);
            }
            if (Compression != Compression.None)
            {
                result.Add(CompressionSummaryString);
            }
            if (result.Count == 0)
            {
                result.Add(Strings.UI_PROFILE_CONFIGURE);
            }
            return string.Join(", ", result);
        }

        /// <summary>
        /// True exactly when ToString would print only the configure prompt; like ToString, it
        /// ignores BlurDetection.
        /// </summary>
        public bool IsNone
        {
            get
            {
                return (GenerateText >= 0 && GenerateText < AvailableLanguages.Count ? AvailableLanguages[GenerateText] : AvailableLanguages[0]) == "NONE" &&
                    AutoCrop == AutoCrop.None &&
                    ColorConversion == ColorConversion.None &&
                    Compression == Compression.None;
            }
        }
    }
}
