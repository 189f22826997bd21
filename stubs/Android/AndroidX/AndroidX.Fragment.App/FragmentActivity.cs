// Stands in for AndroidX.Fragment.App.FragmentActivity (Xamarin.AndroidX.Fragment): an activity that
// holds AndroidX fragments. Its SupportFragmentManager follows the activity's lifecycle: fragments
// are created with the activity, get their views and start when it starts, resume after it
// resumes, and go back down as it pauses, stops and is destroyed. Results of activities a fragment
// started come back to that fragment. Back pops the fragments' back stack before it finishes the activity.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace AndroidX.Fragment.App
{
    [Register ("androidx/fragment/app/FragmentActivity", DoNotGenerateAcw = true)]
    public class FragmentActivity : Android.App.Activity
    {
        FragmentManager supportFragmentManager;
        readonly Dictionary<int, KeyValuePair<Fragment, int>> fragmentRequests = new Dictionary<int, KeyValuePair<Fragment, int>> ();
        int nextFragmentRequest = 1;

        public FragmentActivity ()
        {
        }

        public FragmentActivity (int contentLayoutId)
        {
            ContentLayoutId = contentLayoutId;
        }

        protected FragmentActivity (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
        }

        internal int ContentLayoutId { get; }

        public virtual FragmentManager SupportFragmentManager => supportFragmentManager ??= new FragmentManager (this);

        protected override void OnCreate (Bundle savedInstanceState)
        {
            base.OnCreate (savedInstanceState);
            if (ContentLayoutId != 0)
                SetContentView (ContentLayoutId);
            SupportFragmentManager.DispatchState (Fragment.Created);
        }

        protected override void OnStart ()
        {
            base.OnStart ();
            SupportFragmentManager.DispatchState (Fragment.Started);
        }

        protected override void OnPostResume ()
        {
            base.OnPostResume ();
            OnResumeFragments ();
        }

        /// <summary>Resumes the fragments; called once the activity has resumed.</summary>
        protected virtual void OnResumeFragments ()
        {
            SupportFragmentManager.DispatchState (Fragment.Resumed);
        }

        protected override void OnPause ()
        {
            base.OnPause ();
            SupportFragmentManager.DispatchState (Fragment.Started);
        }

        protected override void OnStop ()
        {
            base.OnStop ();
            SupportFragmentManager.DispatchState (Fragment.ViewCreated);
        }

        protected override void OnDestroy ()
        {
            base.OnDestroy ();
            SupportFragmentManager.DispatchState (Fragment.Initializing);
        }

        public virtual void OnAttachFragment (Fragment fragment) { }

        /// <summary>Back pops the fragments' back stack first; with none left the activity finishes.</summary>
        public override void OnBackPressed ()
        {
            if (!SupportFragmentManager.PopBackStackImmediate ())
                base.OnBackPressed ();
        }

        /// <summary>
        /// What to keep across a configuration change. The activity is never recreated for one
        /// here, so this is only called by code that asks for it.
        /// </summary>
        public virtual Java.Lang.Object OnRetainCustomNonConfigurationInstance () => null;

        /// <summary>The object kept from before a configuration change: none, since none happens here.</summary>
        public virtual Java.Lang.Object LastCustomNonConfigurationInstance => null;

        /// <summary>Starts an activity for a fragment; the result is handed to that fragment.</summary>
        public virtual void StartActivityFromFragment (Fragment fragment, Intent intent, int requestCode, Bundle options)
        {
            if (requestCode == -1) {
                StartActivityForResult (intent, -1, options);
                return;
            }
            if ((requestCode & unchecked ((int) 0xffff0000)) != 0)
                throw new Java.Lang.IllegalArgumentException ("Can only use lower 16 bits for requestCode");
            int code = (nextFragmentRequest++ << 16) + (requestCode & 0xffff);
            fragmentRequests [code] = new KeyValuePair<Fragment, int> (fragment, requestCode);
            StartActivityForResult (intent, code, options);
        }

        protected override void OnActivityResult (int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            if (fragmentRequests.TryGetValue (requestCode, out var target)) {
                fragmentRequests.Remove (requestCode);
                target.Key.DeliverActivityResult (target.Value, (int) resultCode, data);
                return;
            }
            base.OnActivityResult (requestCode, resultCode, data);
        }
    }
}
