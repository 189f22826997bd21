/*
 * Holds a form's theme settings as a flat data contract, with each serialized key spelled exactly
 * like its property. The members fall into prefix groups (fw, fbb, fh, fht, fhd, fpa, fpi), and
 * each group repeats the same pattern of colour, image, tiling, font and border values. The class
 * stores them as plain values with no validation or conversion, so any string or int in the
 * payload is kept as is. Images are nested ThemeImageDC objects, and the two CSS strings start
 * empty on a newly constructed instance.
 */
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// Marked [DataContract] with no Name or Namespace, so the contract takes the class name and
    /// the default CLR-derived namespace, and only [DataMember] members are serialized.
    /// </summary>
    [DataContract]
    public class FormCompSettingsThemeDC
    {
        /// <summary>
        /// A non-nullable bool, so a missing key reads as false, and false is still written on
        /// output because EmitDefaultValue keeps its default of true.
        /// </summary>
        [DataMember(Name = "hasChange")]
        public bool hasChange { get; set; }

        [DataMember(Name = "themeId")]
        public string themeId { get; set; }

        [DataMember(Name = "isCustomTheme")]
        public bool isCustomTheme { get; set; }

        [DataMember(Name = "fwColor")]
        public string fwColor { get; set; }

        /// <summary>
        /// A nested ThemeImageDC reference, so it stays null when the key is absent and is then
        /// written out as null.
        /// </summary>
        [DataMember(Name = "fwImage")]
        public ThemeImageDC fwImage { get; set; }

        [DataMember(Name = "fwTiling")]
        public string fwTiling { get; set; }

        [DataMember(Name = "fbbColor")]
        public string fbbColor { get; set; }

        [DataMember(Name = "fbbImage")]
        public ThemeImageDC fbbImage { get; set; }

        [DataMember(Name = "fbbTiling")]
        public string fbbTiling { get; set; }

        /// <summary>
        /// This border switch is stored apart from the colour, style and weight values that follow,
        /// and setting it to false does not clear them.
        /// </summary>
        [DataMember(Name = "fbbBorder")]
        public bool fbbBorder { get; set; }

        [DataMember(Name = "fbbBorderColor")]
        public string fbbBorderColor { get; set; }

        [DataMember(Name = "fbbBorderStyle")]
        public string fbbBorderStyle { get; set; }

        /// <summary>
        /// A plain int with no range check, so zero and negative weights pass through unchanged.
        /// </summary>
        [DataMember(Name = "fbbBorderWeight")]
        public int fbbBorderWeight { get; set; }

        [DataMember(Name = "fbbBorderShadow")]
        public bool fbbBorderShadow { get; set; }

        [DataMember(Name = "fbbBorderRoundedCorners")]
        public bool fbbBorderRoundedCorners { get; set; }

        [DataMember(Name = "fhLogo")]
        public ThemeImageDC fhLogo { get; set; }

        [DataMember(Name = "fhLogoAlignment")]
        public string fhLogoAlignment { get; set; }

        [DataMember(Name = "fhLogoWidth")]
        public int fhLogoWidth { get; set; }

        [DataMember(Name = "fhColor")]
        public string fhColor { get; set; }

        [DataMember(Name = "fhImage")]
        public ThemeImageDC fhImage { get; set; }

        [DataMember(Name = "fhTiling")]
        public string fhTiling { get; set; }

        [DataMember(Name = "fhHeight")]
        public int fhHeight { get; set; }

        [DataMember(Name = "fhtFont")]
        public string fhtFont { get; set; }

        [DataMember(Name = "fhtFontColor")]
        public string fhtFontColor { get; set; }

        [DataMember(Name = "fhtFontSize")]
        public int fhtFontSize { get; set; }

        [DataMember(Name = "fhtFontBold")]
        public bool fhtFontBold { get; set; }

        [DataMember(Name = "fhtFontItalic")]
        public bool fhtFontItalic { get; set; }

        [DataMember(Name = "fhtFontUnderline")]
        public bool fhtFontUnderline { get; set; }

        [DataMember(Name = "fhBorder")]
        public bool fhBorder { get; set; }

        [DataMember(Name = "fhBorderColor")]
        public string fhBorderColor { get; set; }

        [DataMember(Name = "fhBorderStyle")]
        public string fhBorderStyle { get; set; }

        [DataMember(Name = "fhBorderWeight")]
        public int fhBorderWeight { get; set; }

        /// <summary>
        /// The four side flags are independent of fhBorder above, and any mix of true and false is
        /// stored as received.
        /// </summary>
        [DataMember(Name = "fhBorderTop")]
        public bool fhBorderTop { get; set; }

        [DataMember(Name = "fhBorderBottom")]
        public bool fhBorderBottom { get; set; }

        [DataMember(Name = "fhBorderLeft")]
        public bool fhBorderLeft { get; set; }

        [DataMember(Name = "fhBorderRight")]
        public bool fhBorderRight { get; set; }

        [DataMember(Name = "fhdFont")]
        public string fhdFont { get; set; }

        [DataMember(Name = "fhdFontColor")]
        public string fhdFontColor { get; set; }

        [DataMember(Name = "fhdFontSize")]
        public int fhdFontSize { get; set; }

        [DataMember(Name = "fhdFontBold")]
        public bool fhdFontBold { get; set; }

        [DataMember(Name = "fhdFontItalic")]
        public bool fhdFontItalic { get; set; }

        [DataMember(Name = "fhdFontUnderline")]
        public bool fhdFontUnderline { get; set; }

        [DataMember(Name = "fpaFont")]
        public string fpaFont { get; set; }

        [DataMember(Name = "fpaFontColor")]
        public string fpaFontColor { get; set; }

        [DataMember(Name = "fpaFontSize")]
        public int fpaFontSize { get; set; }

        [DataMember(Name = "fpaFontBold")]
        public bool fpaFontBold { get; set; }

        [DataMember(Name = "fpaFontItalic")]
        public bool fpaFontItalic { get; set; }

        [DataMember(Name = "fpaFontUnderline")]
        public bool fpaFontUnderline { get; set; }

        [DataMember(Name = "fpaColor")]
        public string fpaColor { get; set; }

        [DataMember(Name = "fpaBorder")]
        public bool fpaBorder { get; set; }

        [DataMember(Name = "fpaBorderColor")]
        public string fpaBorderColor { get; set; }

        [DataMember(Name = "fpaBorderWeight")]
        public int fpaBorderWeight { get; set; }

        [DataMember(Name = "fpaBorderTop")]
        public bool fpaBorderTop { get; set; }

        [DataMember(Name = "fpaBorderBottom")]
        public bool fpaBorderBottom { get; set; }

        [DataMember(Name = "fpaBorderLeft")]
        public bool fpaBorderLeft { get; set; }

        [DataMember(Name = "fpaBorderRight")]
        public bool fpaBorderRight { get; set; }

        /// <summary>
        /// The fpi group has only font, colour and size, while the fht, fhd and fpa groups also
        /// carry bold, italic and underline flags.
        /// </summary>
        [DataMember(Name = "fpiFont")]
        public string fpiFont { get; set; }

        [DataMember(Name = "fpiFontColor")]
        public string fpiFontColor { get; set; }

        [DataMember(Name = "fpiFontSize")]
        public int fpiFontSize { get; set; }

        /// <summary>
        /// Starts as an empty string, so an instance created with new holds empty text rather than
        /// null until a value is assigned or read in.
        /// </summary>
        [DataMember(Name = "cssCode")]
        public string cssCode { get; set; } = "";    // should not be null

        /// <summary>
        /// Starts empty like cssCode, and nothing in this class derives one value from the other.
        /// </summary>
        [DataMember(Name = "compiledCSSCode")]
        public string compiledCSSCode { get; set; } = "";    // should not be null

    }
}
