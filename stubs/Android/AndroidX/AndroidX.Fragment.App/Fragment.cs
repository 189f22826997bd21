// Stands in for AndroidX.Fragment.App.Fragment (Xamarin.AndroidX.Fragment): a piece of an activity's
// UI with its own lifecycle. The FragmentManager it is added to moves it through its lifecycle:
// OnAttach, OnCreate, OnCreateView, OnViewCreated, OnActivityCreated, OnStart, OnResume on the way
// up, and OnPause, OnStop, OnDestroyView, OnDestroy, OnDetach on the way down, as far as its host
// (activity or parent fragment) has got.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace AndroidX.Fragment.App
{
    [Register ("androidx/fragment/app/Fragment", DoNotGenerateAcw = true)]
    public class Fragment : Java.Lang.Object
    {
        // Lifecycle states, in order.
        internal const int Initializing = 0;
        internal const int Attached = 1;
        internal const int Created = 2;
        internal const int ViewCreated = 3;
        internal const int Started = 4;
        internal const int Resumed = 5;

        internal int state = Initializing;
        internal FragmentManager manager;
        internal FragmentManager childManager;
        internal FragmentActivity host;
        internal Fragment parent;
        internal bool added;
        internal bool detached;
        internal bool removing;
        internal bool hidden;
        internal int containerId;
        internal Android.Views.ViewGroup container;
        string tag;
        Bundle arguments;
        bool menuVisible = true;

        public Fragment ()
        {
        }

        protected Fragment (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
        }

        public Fragment (int contentLayoutId)
        {
            ContentLayoutId = contentLayoutId;
        }

        internal int ContentLayoutId { get; }

        // Where the fragment is

        public FragmentActivity Activity => host;

        public Context Context => host;

        public Java.Lang.Object Host => host;

        public Android.Content.Res.Resources Resources => RequireContext ().Resources;

        public Fragment ParentFragment => parent;

        /// <summary>The manager the fragment is added to; null when it is not added.</summary>
        public FragmentManager FragmentManager => manager;

        public FragmentManager ParentFragmentManager => manager ?? throw new Java.Lang.IllegalStateException ($"Fragment {this} not associated with a fragment manager.");

        /// <summary>The manager of the fragments inside this one.</summary>
        public FragmentManager ChildFragmentManager => childManager ??= new FragmentManager (this);

        public Android.Views.View View { get; internal set; }

        public string Tag {
            get => tag;
            internal set => tag = value;
        }

        public int Id => containerId;

        public Bundle Arguments {
            get => arguments;
            set => arguments = value;
        }

        public bool IsAdded => host != null && added;
        public bool IsDetached => detached;
        public bool IsRemoving => removing;
        public bool IsHidden => hidden;
        /// <summary>
        /// Always false here; AndroidX gives true for a fragment inflated from a layout's fragment
        /// tag.
        /// </summary>
        public bool IsInLayout => false;
        public bool IsResumed => state >= Resumed;
        /// <summary>
        /// Unlike AndroidX, the view needs no window token here to count as visible.
        /// </summary>
        public bool IsVisible => IsAdded && !hidden && View != null && View.Visibility == ViewStates.Visible;
        /// <summary>
        /// Always false here; AndroidX gives true once the manager has saved its state.
        /// </summary>
        public bool IsStateSaved => false;
        public bool RetainInstance { get; set; }
        public bool HasOptionsMenu { get; private set; }
        public bool UserVisibleHint { get; set; } = true;
        public bool AllowEnterTransitionOverlap { get; set; } = true;
        public bool AllowReturnTransitionOverlap { get; set; } = true;
        public Fragment TargetFragment { get; private set; }
        public int TargetRequestCode { get; private set; }

        /// <summary>
        /// Made fresh from the context each time here; AndroidX returns the inflater
        /// OnGetLayoutInflater gave, so a DialogFragment's is the dialog's.
        /// </summary>
        public LayoutInflater LayoutInflater => LayoutInflater.From (RequireContext ());

        public FragmentActivity RequireActivity () => host ?? throw new Java.Lang.IllegalStateException ($"Fragment {this} not attached to an activity.");

        public Context RequireContext () => host ?? throw new Java.Lang.IllegalStateException ($"Fragment {this} not attached to a context.");

        public Android.Views.View RequireView () => View ?? throw new Java.Lang.IllegalStateException ($"Fragment {this} did not return a View from OnCreateView() or this was called before OnCreateView().");

        public Bundle RequireArguments () => arguments ?? throw new Java.Lang.IllegalStateException ($"Fragment {this} does not have any arguments.");

        public Fragment RequireParentFragment () => parent ?? throw new Java.Lang.IllegalStateException ($"Fragment {this} is not a child Fragment.");

        public string GetString (int resId) => Resources.GetString (resId);

        public string GetString (int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString (resId, formatArgs);

        public Java.Lang.ICharSequence GetText (int resId) => Resources.GetText (resId);

        /// <summary>
        /// Both menu setters only store the value here; AndroidX also has the host invalidate its
        /// options menu when the fragment is added and not hidden.
        /// </summary>
        public void SetHasOptionsMenu (bool hasMenu) => HasOptionsMenu = hasMenu;

        public void SetMenuVisibility (bool menuVisible) => this.menuVisible = menuVisible;

        public void SetTargetFragment (Fragment fragment, int requestCode)
        {
            TargetFragment = fragment;
            TargetRequestCode = requestCode;
        }

        public override string ToString () => $"{GetType ().Name}{{{System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode (this):x}}} (tag={tag})";

        // Activities and permissions

        public void StartActivity (Intent intent) => RequireActivity ().StartActivity (intent);

        public void StartActivity (Intent intent, Bundle options) => RequireActivity ().StartActivity (intent, options);

        /// <summary>Starts the activity; its result comes back to this fragment's OnActivityResult.</summary>
        public void StartActivityForResult (Intent intent, int requestCode)
        {
            RequireActivity ().StartActivityFromFragment (this, intent, requestCode, null);
        }

        public void StartActivityForResult (Intent intent, int requestCode, Bundle options)
        {
            RequireActivity ().StartActivityFromFragment (this, intent, requestCode, options);
        }

        /// <summary>The host grants every permission, so the answer comes at once to OnRequestPermissionsResult.</summary>
        public void RequestPermissions (string[] permissions, int requestCode)
        {
            // AndroidX hands the request to the host, which asks the user, and the answer comes
            // later.
            RequireActivity ();
            permissions ??= new string [0];
            var results = new Permission [permissions.Length];
            for (int i = 0; i < results.Length; i++)
                results [i] = Permission.Granted;
            OnRequestPermissionsResult (requestCode, permissions, results);
        }

        /// <summary>
        /// Always false here; AndroidX asks the host activity whether to show a rationale.
        /// </summary>
        public bool ShouldShowRequestPermissionRationale (string permission) => false;

        // Lifecycle callbacks

        public virtual void OnAttach (Context context) { }

        [Obsolete ("Use OnAttach(Context).")]
        public virtual void OnAttach (Android.App.Activity activity) { }

        public virtual void OnAttachFragment (Fragment childFragment) { }

        public virtual void OnCreate (Bundle savedInstanceState) { }

        public virtual LayoutInflater OnGetLayoutInflater (Bundle savedInstanceState) => LayoutInflater.From (RequireContext ());

        public virtual Android.Views.View OnCreateView (LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
        {
            if (ContentLayoutId != 0)
                return inflater.Inflate (ContentLayoutId, container, false);
            return null;
        }

        public virtual void OnViewCreated (Android.Views.View view, Bundle savedInstanceState) { }

        public virtual void OnActivityCreated (Bundle savedInstanceState) { }

        public virtual void OnViewStateRestored (Bundle savedInstanceState) { }

        public virtual void OnStart () { }

        public virtual void OnResume () { }

        public virtual void OnPause () { }

        public virtual void OnStop () { }

        public virtual void OnDestroyView () { }

        public virtual void OnDestroy () { }

        public virtual void OnDetach () { }

        public virtual void OnSaveInstanceState (Bundle outState) { }

        public virtual void OnHiddenChanged (bool hidden) { }

        /// <summary>The result of an activity this fragment started; by default handed on to the overload taking a Result.</summary>
        public virtual void OnActivityResult (int requestCode, int resultCode, Intent data)
        {
            OnActivityResult (requestCode, (Android.App.Result) resultCode, data);
        }

        /// <summary>
        /// The same result with the result code as Android.App.Result (the framework fragment's form,
        /// which some of the callers override).
        /// </summary>
        public virtual void OnActivityResult (int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data) { }

        public virtual void OnRequestPermissionsResult (int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

        public virtual void OnConfigurationChanged (Android.Content.Res.Configuration newConfig) { }

        public virtual void OnLowMemory () { }

        public virtual void OnInflate (Context context, Android.Util.IAttributeSet attrs, Bundle savedInstanceState) { }

        public virtual void OnCreateOptionsMenu (IMenu menu, MenuInflater inflater) { }

        public virtual void OnPrepareOptionsMenu (IMenu menu) { }

        public virtual bool OnOptionsItemSelected (IMenuItem item) => false;

        public virtual void OnOptionsMenuClosed (IMenu menu) { }

        public virtual void OnDestroyOptionsMenu () { }

        public virtual void OnCreateContextMenu (IContextMenu menu, Android.Views.View v, IContextMenuContextMenuInfo menuInfo) { }

        public virtual bool OnContextItemSelected (IMenuItem item) => false;

        public virtual Android.Views.Animations.Animation OnCreateAnimation (int transit, bool enter, int nextAnim) => null;

        public virtual void SetUserVisibleHint (bool isVisibleToUser) => UserVisibleHint = isVisibleToUser;

        // Called by the manager

        internal virtual void PerformAttach () { }

        internal virtual void PerformCreate () { }

        internal virtual void PerformViewCreated (Bundle savedInstanceState) { }

        internal virtual void PerformStart () { }

        internal virtual void PerformStop () { }

        internal virtual void PerformDestroyView () { }

        internal void DeliverActivityResult (int requestCode, int resultCode, Intent data) => OnActivityResult (requestCode, resultCode, data);
    }
}
