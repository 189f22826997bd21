// Stands in for Android.Support.V7.Widget (Xamarin.Android.Support.v7.AppCompat): the namespace the
// code imports, here with its TooltipCompat helper class; no member of it is called.
using Android.Runtime;

namespace Android.Support.V7.Widget
{
    [Register ("android/support/v7/widget/TooltipCompat", DoNotGenerateAcw = true)]
    public class TooltipCompat : Java.Lang.Object
    {
        TooltipCompat ()
        {
        }
    }
}
