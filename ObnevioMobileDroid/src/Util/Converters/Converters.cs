/*
 * Creates one instance of each converter as a public readonly field, so the field name, such as
 * BPIcon or TextInput, is what identifies each converter.
 */
using MvvmCross.Plugin.Visibility;

namespace Obnevio.Mobile.Droid.Util.Converters
{
    /// <summary>
    /// Contains the collections of converters for widget bindings
    /// </summary>
    public class Converters
    {
        /// <summary>
        /// Visibility comes from the MvvmCross visibility plugin; all the other fields hold the
        /// Android converters of this namespace.
        /// </summary>
        public readonly MvxVisibilityValueConverter Visibility = new MvxVisibilityValueConverter();
        public readonly AndroidVisibleValueConverter AndroidVisible = new AndroidVisibleValueConverter();
        public readonly AndroidEntryIconConverter AndroidEntryIcon = new AndroidEntryIconConverter();
        public readonly AndroidBPIconConverter BPIcon = new AndroidBPIconConverter();
        public readonly AndroidSearchIconConverter SearchIcon = new AndroidSearchIconConverter();
        public readonly AndroidTextFontConverter TextFont = new AndroidTextFontConverter();
        public readonly AndroidTextInputConverter TextInput = new AndroidTextInputConverter();
        public readonly AndroidBooleanInverter BooleanInverter = new AndroidBooleanInverter();
    }
}
