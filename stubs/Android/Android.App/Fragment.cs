// Stands in for Mono.Android's Android.App.Fragment, FragmentManager and FragmentTransaction (the
// platform's own fragments). Plain: committing a transaction runs the fragments' lifecycle at once
// (OnAttach, OnCreate, OnCreateView, OnViewCreated, OnActivityCreated, OnStart, OnResume; and back).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    [Register ("android/app/Fragment", DoNotGenerateAcw = true)]
    public class Fragment : Java.Lang.Object
    {
        public Fragment ()
        {
        }

        protected Fragment (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
        }

        public Activity Activity { get; private set; }
        public Context Context => Activity;
        public Bundle Arguments { get; set; }
        public View View { get; private set; }
        public string Tag { get; internal set; }
        public int Id { get; internal set; }
        public bool IsAdded => Activity != null;
        public bool IsVisible => IsAdded && View != null && !IsHidden;
        public bool IsHidden { get; internal set; }
        public bool IsResumed { get; private set; }
        public bool IsDetached { get; private set; }
        public bool RetainInstance { get; set; }
        public bool HasOptionsMenu { get; private set; }
        public FragmentManager FragmentManager => Activity?.FragmentManager;
        public FragmentManager ChildFragmentManager => childManager ??= new FragmentManager (Activity);
        FragmentManager childManager;
        public Android.Content.Res.Resources Resources => (Activity ?? Application.Context).Resources;
        public LayoutInflater LayoutInflater => LayoutInflater.From (Activity);

        public void SetHasOptionsMenu (bool hasMenu) => HasOptionsMenu = hasMenu;
        public string GetString (int resId) => Resources.GetString (resId);
        public void StartActivity (Intent intent) => Activity.StartActivity (intent);
        public void StartActivityForResult (Intent intent, int requestCode) => Activity.StartActivityForResult (intent, requestCode);

        public virtual void OnAttach (Context context) { }
        public virtual void OnAttach (Activity activity) { }
        public virtual void OnCreate (Bundle savedInstanceState) { }
        public virtual View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated (View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated (Bundle savedInstanceState) { }
        public virtual void OnStart () { }
        public virtual void OnResume () { }
        public virtual void OnPause () { }
        public virtual void OnStop () { }
        public virtual void OnDestroyView () { }
        public virtual void OnDestroy () { }
        public virtual void OnDetach () { }
        public virtual void OnHiddenChanged (bool hidden) { }
        public virtual void OnSaveInstanceState (Bundle outState) { }
        public virtual void OnActivityResult (int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult (int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults) { }

        internal void PerformAdd (Activity activity, ViewGroup container)
        {
            Activity = activity;
            IsDetached = false;
            OnAttach ((Context) activity);
            OnAttach (activity);
            OnCreate (null);
            View = OnCreateView (LayoutInflater.From (activity), container, null);
            if (View != null) {
                container?.AddView (View);
                OnViewCreated (View, null);
            }
            OnActivityCreated (null);
            OnStart ();
            OnResume ();
            IsResumed = true;
        }

        internal void PerformRemove (ViewGroup container)
        {
            if (IsResumed) {
                IsResumed = false;
                OnPause ();
                OnStop ();
            }
            if (View != null) {
                (View.Parent as ViewGroup)?.RemoveView (View);
                OnDestroyView ();
                View = null;
            }
            OnDestroy ();
            OnDetach ();
            IsDetached = true;
            Activity = null;
        }
    }

    [Register ("android/app/FragmentManager", DoNotGenerateAcw = true)]
    public class FragmentManager : Java.Lang.Object
    {
        readonly Activity activity;
        readonly List<Fragment> fragments = new List<Fragment> ();
        readonly Stack<List<Action>> backStack = new Stack<List<Action>> ();

        internal FragmentManager (Activity activity)
        {
            this.activity = activity;
        }

        public IList<Fragment> Fragments => fragments.ToArray ();
        public int BackStackEntryCount => backStack.Count;

        public FragmentTransaction BeginTransaction () => new FragmentTransaction (this);
        /// <summary>
        /// Always false, since transactions here run when they are committed and none is ever
        /// pending; Android returns true when it ran pending ones.
        /// </summary>
        public bool ExecutePendingTransactions () => false;
        /// <summary>
        /// Returns the first matching fragment that was added, while Android searches the added
        /// fragments from the newest back.
        /// </summary>
        public Fragment FindFragmentByTag (string tag) => fragments.Find (f => f.Tag == tag);
        public Fragment FindFragmentById (int id) => fragments.FindLast (f => f.Id == id);

        public void PopBackStack ()
        {
            if (backStack.Count == 0)
                return;
            foreach (var undo in backStack.Pop ())
                undo ();
        }

        public bool PopBackStackImmediate ()
        {
            bool any = backStack.Count > 0;
            // Runs the undo actions at once, like PopBackStackImmediate, while Android's
            // PopBackStack only queues the pop.
            PopBackStack ();
            return any;
        }

        internal void Add (int containerViewId, Fragment fragment, string tag, List<Action> undo)
        {
            fragment.Tag = tag;
            fragment.Id = containerViewId;
            fragments.Add (fragment);
            fragment.PerformAdd (activity, containerViewId == 0 ? null : activity?.FindViewById<Android.Widget.FrameLayout> (containerViewId));
            undo?.Add (() => Remove (fragment, null));
        }

        internal void Remove (Fragment fragment, List<Action> undo)
        {
            if (!fragments.Remove (fragment))
                return;
            fragment.PerformRemove (null);
            undo?.Add (() => Add (fragment.Id, fragment, fragment.Tag, null));
        }

        internal void Replace (int containerViewId, Fragment fragment, string tag, List<Action> undo)
        {
            foreach (var old in fragments.ToArray ())
                if (old.Id == containerViewId)
                    Remove (old, undo);
            Add (containerViewId, fragment, tag, undo);
        }

        internal void PushBackStack (List<Action> undo)
        {
            undo.Reverse ();
            backStack.Push (undo);
        }
    }

    [Register ("android/app/FragmentTransaction", DoNotGenerateAcw = true)]
    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager manager;
        readonly List<Action<List<Action>>> operations = new List<Action<List<Action>>> ();
        bool addToBackStack;
        bool committed;

        internal FragmentTransaction (FragmentManager manager)
        {
            this.manager = manager;
        }

        public FragmentTransaction Add (Fragment fragment, string tag) { operations.Add (u => manager.Add (0, fragment, tag, u)); return this; }
        public FragmentTransaction Add (int containerViewId, Fragment fragment) { operations.Add (u => manager.Add (containerViewId, fragment, null, u)); return this; }
        public FragmentTransaction Add (int containerViewId, Fragment fragment, string tag) { operations.Add (u => manager.Add (containerViewId, fragment, tag, u)); return this; }
        public FragmentTransaction Replace (int containerViewId, Fragment fragment) { operations.Add (u => manager.Replace (containerViewId, fragment, null, u)); return this; }
        public FragmentTransaction Replace (int containerViewId, Fragment fragment, string tag) { operations.Add (u => manager.Replace (containerViewId, fragment, tag, u)); return this; }
        public FragmentTransaction Remove (Fragment fragment) { operations.Add (u => manager.Remove (fragment, u)); return this; }
        /// <summary>
        /// Only sets the flag and calls OnHiddenChanged, even when nothing changes, while Android
        /// also shows or hides the view and calls it only on a change. Nothing is added to the undo
        /// list, so popping the back stack does not reverse it, unlike Android.
        /// </summary>
        public FragmentTransaction Show (Fragment fragment) { operations.Add (u => { fragment.IsHidden = false; fragment.OnHiddenChanged (false); }); return this; }
        public FragmentTransaction Hide (Fragment fragment) { operations.Add (u => { fragment.IsHidden = true; fragment.OnHiddenChanged (true); }); return this; }
        /// <summary>
        /// The name is ignored.
        /// </summary>
        public FragmentTransaction AddToBackStack (string name) { addToBackStack = true; return this; }
        /// <summary>
        /// Animations and transitions are ignored.
        /// </summary>
        public FragmentTransaction SetCustomAnimations (int enter, int exit) => this;
        public FragmentTransaction SetCustomAnimations (int enter, int exit, int popEnter, int popExit) => this;
        public FragmentTransaction SetTransition (int transit) => this;

        /// <summary>
        /// Runs every operation at once, while Android only schedules a commit to run later on the
        /// main thread.
        /// </summary>
        public int Commit ()
        {
            if (committed)
                throw new Java.Lang.IllegalStateException ("commit already called");
            committed = true;
            var undo = new List<Action> ();
            foreach (var operation in operations)
                operation (undo);
            if (addToBackStack)
                manager.PushBackStack (undo);
            return addToBackStack ? manager.BackStackEntryCount : -1;
        }

        public int CommitAllowingStateLoss () => Commit ();
        public void CommitNow () => Commit ();
    }
}
