// Stands in for AndroidX.Core.View (Xamarin.AndroidX.Core): the namespace the code imports, here with
// its ViewCompat helper class; no member of it is called.
using Android.Runtime;

namespace AndroidX.Core.View
{
    [Register ("androidx/core/view/ViewCompat", DoNotGenerateAcw = true)]
    public class ViewCompat : Java.Lang.Object
    {
        protected ViewCompat ()
        {
        }
    }
}
