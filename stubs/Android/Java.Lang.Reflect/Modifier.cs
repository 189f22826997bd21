// Stands in for Mono.Android's Java.Lang.Reflect.Modifier (flags of Java members); 002 only imports the namespace.
using Android.Runtime;

namespace Java.Lang.Reflect
{
    [Register ("java/lang/reflect/Modifier", DoNotGenerateAcw = true)]
    public class Modifier : Java.Lang.Object
    {
        public const int Public = 1;
        public const int Private = 2;
        public const int Protected = 4;
        public const int Static = 8;
        public const int Final = 16;

        public static bool IsPublic (int mod) => (mod & Public) != 0;
        public static bool IsStatic (int mod) => (mod & Static) != 0;
    }
}
