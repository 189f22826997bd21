// Stands in for Android.Support.V4.Widget (Xamarin.Android.Support.Compat / Core.UI): the namespace the
// code imports, here with its TextViewCompat helper class; no member of it is called.
using Android.Runtime;

namespace Android.Support.V4.Widget
{
    [Register ("android/support/v4/widget/TextViewCompat", DoNotGenerateAcw = true)]
    public sealed class TextViewCompat : Java.Lang.Object
    {
        TextViewCompat ()
        {
        }
    }
}
