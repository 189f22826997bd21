// Stands in for Mono.Android's Android.Preferences.PreferenceManager (the app's default settings file).
using Android.Content;
using Android.Runtime;

namespace Android.Preferences
{
    [Register ("android/preference/PreferenceManager", DoNotGenerateAcw = true)]
    public class PreferenceManager : Java.Lang.Object
    {
        /// <summary>The preferences named "&lt;package&gt;_preferences", as Android names the default file.</summary>
        public static ISharedPreferences GetDefaultSharedPreferences (Context context) =>
            context.GetSharedPreferences (context.PackageName + "_preferences", FileCreationMode.Private);
    }
}
