// Stands in for AndroidX.AppCompat.App.AppCompatActivity (Xamarin.AndroidX.AppCompat): the AppCompat
// activity; here a FragmentActivity with nothing added.
using System;
using Android.Runtime;
using AndroidX.Fragment.App;

namespace AndroidX.AppCompat.App
{
    [Register ("androidx/appcompat/app/AppCompatActivity", DoNotGenerateAcw = true)]
    public class AppCompatActivity : FragmentActivity
    {
        public AppCompatActivity ()
        {
        }

        public AppCompatActivity (int contentLayoutId)
            : base (contentLayoutId)
        {
        }

        protected AppCompatActivity (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
        }
    }
}
