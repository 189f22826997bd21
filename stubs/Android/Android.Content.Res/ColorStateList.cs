// Stands in for Mono.Android's Android.Content.Res.ColorStateList (colours per view state); here one colour.
using Android.Graphics;
using Android.Runtime;

namespace Android.Content.Res
{
    [Register ("android/content/res/ColorStateList", DoNotGenerateAcw = true)]
    public class ColorStateList : Java.Lang.Object
    {
        public ColorStateList (int[][] states, int[] colors)
        {
            DefaultColor = colors != null && colors.Length > 0 ? colors [colors.Length - 1] : 0;
        }

        public int DefaultColor { get; }
        /// <summary>
        /// Ignores the state set, unlike Android, which picks the colour matching it.
        /// </summary>
        public int GetColorForState (int[] stateSet, Color defaultColor) => DefaultColor;
        public static ColorStateList ValueOf (Color color) => new ColorStateList (null, new int [] { color });
    }
}
