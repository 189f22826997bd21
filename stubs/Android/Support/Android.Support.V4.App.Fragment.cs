// Stands in for Android.Support.V4.App.Fragment (the Xamarin.Android.Support.Fragment binding of the
// support-library fragment, which AndroidX replaced). The code names it only through a using alias;
// here it is the AndroidX fragment under its old name.
using System;
using Android.Runtime;

namespace Android.Support.V4.App
{
    [Register ("android/support/v4/app/Fragment", DoNotGenerateAcw = true)]
    public class Fragment : AndroidX.Fragment.App.Fragment
    {
        public Fragment ()
        {
        }

        protected Fragment (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
        }
    }
}
