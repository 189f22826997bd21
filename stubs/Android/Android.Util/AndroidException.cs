// Stands in for Mono.Android's Android.Util.AndroidException (base of checked Android exceptions).
using Android.Runtime;

namespace Android.Util
{
    [Register ("android/util/AndroidException", DoNotGenerateAcw = true)]
    public class AndroidException : Java.Lang.Exception
    {
        public AndroidException () { }
        public AndroidException (string name) : base (name) { }
    }
}
