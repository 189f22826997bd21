// Stands in for AndroidX.Fragment.App.FragmentManager (Xamarin.AndroidX.Fragment): the fragments of an
// activity (or of a parent fragment). Transactions are carried out when they are committed: each
// fragment added is moved through its lifecycle as far as the host has got (up to OnResume once the
// host is resumed), each one removed is moved back down to OnDetach. Its view goes into the
// container view with the id it was added with (looked up in the activity, or in the parent
// fragment's view). A transaction added to the back stack is undone by PopBackStack.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace AndroidX.Fragment.App
{
    [Register ("androidx/fragment/app/FragmentManager", DoNotGenerateAcw = true)]
    public class FragmentManager : Java.Lang.Object
    {
        readonly FragmentActivity activityHost;
        readonly Fragment parentHost;
        readonly List<Fragment> added = new List<Fragment> ();
        readonly List<Fragment> active = new List<Fragment> ();
        readonly List<BackStackRecord> backStack = new List<BackStackRecord> ();
        int hostState = Fragment.Initializing;
        bool executing;
        bool destroyed;

        internal FragmentManager (FragmentActivity activity)
        {
            activityHost = activity;
        }

        internal FragmentManager (Fragment parent)
        {
            parentHost = parent;
            hostState = parent.state;
        }

        internal FragmentActivity Activity => activityHost ?? parentHost?.host;

        /// <summary>The fragments that are added (not removed or detached), in the order they were added.</summary>
        public IList<Fragment> Fragments => added.ToList ();

        public int BackStackEntryCount => backStack.Count;

        public bool IsDestroyed => destroyed;

        /// <summary>
        /// Always false here; AndroidX gives true after the host has saved its state.
        /// </summary>
        public bool IsStateSaved => false;

        public FragmentTransaction BeginTransaction () => new BackStackRecord (this);

        public Fragment FindFragmentByTag (string tag)
        {
            if (tag == null)
                return null;
            for (int i = added.Count - 1; i >= 0; i--)
                if (added [i].Tag == tag)
                    return added [i];
            return active.LastOrDefault (f => f.Tag == tag);
        }

        public Fragment FindFragmentById (int id)
        {
            for (int i = added.Count - 1; i >= 0; i--)
                if (added [i].containerId == id)
                    return added [i];
            return active.LastOrDefault (f => f.containerId == id);
        }

        /// <summary>Transactions run when they are committed; only one committed while another ran can still wait.</summary>
        public bool ExecutePendingTransactions () => RunPending ();

        public void PopBackStack ()
        {
            // Runs at once here; AndroidX's PopBackStack only schedules the pop.
            PopBackStackImmediate ();
        }

        public bool PopBackStackImmediate ()
        {
            if (backStack.Count == 0)
                return false;
            var record = backStack [backStack.Count - 1];
            backStack.RemoveAt (backStack.Count - 1);
            Run (record.Reversed ());
            return true;
        }

        public void PopBackStack (string name, int flags)
        {
            PopBackStackImmediate (name, flags);
        }

        public bool PopBackStackImmediate (string name, int flags)
        {
            if (backStack.Count == 0)
                return false;
            int index = backStack.Count - 1;
            // With a null name only the top entry is popped here whatever the flags; AndroidX pops
            // the whole back stack when PopBackStackInclusive is set.
            if (name != null) {
                index = backStack.FindLastIndex (r => r.Name == name);
                if (index < 0)
                    return false;
                if ((flags & PopBackStackInclusive) == 0)
                    index++;
            }
            bool popped = false;
            while (backStack.Count > index) {
                PopBackStackImmediate ();
                popped = true;
            }
            return popped;
        }

        public const int PopBackStackInclusive = 1;

        /// <summary>
        /// Only the tag is stored, so an untagged fragment comes back as null; AndroidX stores an
        /// internal id, PutFragment throws for a fragment of another manager and GetFragment throws
        /// when the id is no longer found.
        /// </summary>
        public Fragment GetFragment (Bundle bundle, string key) => FindFragmentByTag (bundle?.GetString (key));

        public void PutFragment (Bundle bundle, string key, Fragment fragment) => bundle.PutString (key, fragment.Tag);

        // Carrying out transactions

        readonly Queue<Action> pending = new Queue<Action> ();

        /// <summary>
        /// Carries out the operations. A transaction committed while another one is being carried
        /// out (from a fragment's lifecycle callback) waits until that one is done, then runs.
        /// </summary>
        internal void Run (IEnumerable<Op> ops)
        {
            var list = ops.ToList ();
            if (executing) {
                pending.Enqueue (() => Run (list));
                return;
            }
            executing = true;
            try {
                foreach (var op in list)
                    Apply (op);
            } finally {
                executing = false;
            }
            while (pending.Count > 0 && !executing)
                pending.Dequeue () ();
        }

        internal void Commit (BackStackRecord record)
        {
            if (destroyed && record.AllowingStateLoss)
                return;
            if (destroyed)
                throw new Java.Lang.IllegalStateException ("FragmentManager has been destroyed");
            if (record.AddToBackStackRequested)
                backStack.Add (record);
            // Runs the operations now, or right after the transaction being carried out;
            // AndroidX's Commit only schedules the transaction on the main thread.
            Run (record.Ops);
        }

        /// <summary>Runs the transactions that wait; true when there were any.</summary>
        bool RunPending ()
        {
            if (executing || pending.Count == 0)
                return false;
            while (pending.Count > 0 && !executing)
                pending.Dequeue () ();
            return true;
        }

        void Apply (Op op)
        {
            var f = op.Fragment;
            switch (op.Command) {
            case OpCommand.Add:
                if (added.Contains (f))
                    throw new Java.Lang.IllegalStateException ($"Fragment already added: {f}");
                if (f.manager != null && f.manager != this)
                    throw new Java.Lang.IllegalStateException ($"Fragment {f} is already attached to a FragmentManager.");
                f.manager = this;
                f.parent = parentHost;
                if (op.ContainerId != 0)
                    f.containerId = op.ContainerId;
                if (op.Tag != null)
                    f.Tag = op.Tag;
                f.removing = false;
                if (!active.Contains (f))
                    active.Add (f);
                if (!f.detached) {
                    added.Add (f);
                    f.added = true;
                }
                MoveToState (f);
                break;
            case OpCommand.Remove:
                added.Remove (f);
                f.added = false;
                f.removing = true;
                // Moves the fragment all the way to OnDetach even when its transaction is on the
                // back stack; AndroidX stops such a fragment at the created state so a pop can
                // bring it back.
                MoveToState (f, Fragment.Initializing);
                active.Remove (f);
                f.manager = null;
                f.parent = null;
                break;
            case OpCommand.Detach:
                if (f.detached)
                    break;
                f.detached = true;
                if (added.Remove (f)) {
                    f.added = false;
                    MoveToState (f);
                }
                break;
            case OpCommand.Attach:
                if (!f.detached)
                    break;
                f.detached = false;
                if (!added.Contains (f)) {
                    added.Add (f);
                    f.added = true;
                }
                MoveToState (f);
                break;
            case OpCommand.Hide:
                SetHidden (f, true);
                break;
            case OpCommand.Show:
                SetHidden (f, false);
                break;
            }
        }

        void SetHidden (Fragment f, bool hide)
        {
            if (f.hidden == hide)
                return;
            f.hidden = hide;
            if (f.View != null)
                f.View.Visibility = hide ? ViewStates.Gone : ViewStates.Visible;
            f.OnHiddenChanged (hide);
        }

        // Lifecycle

        /// <summary>Called by the host when it reaches a new lifecycle state.</summary>
        internal void DispatchState (int newState)
        {
            hostState = newState;
            bool outer = executing;
            executing = true;
            try {
                foreach (var f in active.ToList ())
                    MoveToState (f);
            } finally {
                executing = outer;
            }
            if (!outer)
                RunPending ();
            // Only an activity's manager is marked destroyed here; AndroidX marks a child manager
            // destroyed too.
            if (activityHost != null && newState == Fragment.Initializing)
                destroyed = true;
        }

        int TargetState (Fragment f)
        {
            if (f.manager != this)
                return Fragment.Initializing;
            int target = hostState;
            if (f.removing)
                target = Math.Min (target, Fragment.Initializing);
            if (f.detached)
                target = Math.Min (target, Fragment.Created);
            return target;
        }

        void MoveToState (Fragment f) => MoveToState (f, TargetState (f));

        void MoveToState (Fragment f, int newState)
        {
            var activity = Activity;

            // Up
            if (f.state < Fragment.Attached && newState >= Fragment.Attached) {
                if (activity == null)
                    return;
                f.host = activity;
                f.PerformAttach ();
                f.OnAttach ((Context) activity);
#pragma warning disable 618
                f.OnAttach ((Android.App.Activity) activity);
#pragma warning restore 618
                f.state = Fragment.Attached;
                if (parentHost != null)
                    parentHost.OnAttachFragment (f);
                else
                    activity.OnAttachFragment (f);
            }
            if (f.state < Fragment.Created && newState >= Fragment.Created) {
                f.PerformCreate ();
                // Saved state is never kept, so every lifecycle callback here gets a null Bundle.
                f.OnCreate (null);
                f.state = Fragment.Created;
                f.childManager?.DispatchState (Fragment.Created);
            }
            if (f.state < Fragment.ViewCreated && newState >= Fragment.ViewCreated) {
                // A container id with no view found gives a null container and the view is left
                // out; AndroidX throws IllegalArgumentException instead.
                f.container = FindContainer (f.containerId);
                var inflater = f.OnGetLayoutInflater (null);
                var view = f.OnCreateView (inflater, f.container, null);
                f.View = view;
                if (view != null) {
                    if (f.container != null && view.Parent == null)
                        f.container.AddView (view);
                    if (f.hidden)
                        view.Visibility = ViewStates.Gone;
                    f.OnViewCreated (view, null);
                }
                f.OnActivityCreated (null);
                f.PerformViewCreated (null);
                f.OnViewStateRestored (null);
                f.state = Fragment.ViewCreated;
                f.childManager?.DispatchState (Fragment.ViewCreated);
            }
            if (f.state < Fragment.Started && newState >= Fragment.Started) {
                f.OnStart ();
                f.PerformStart ();
                f.state = Fragment.Started;
                f.childManager?.DispatchState (Fragment.Started);
            }
            if (f.state < Fragment.Resumed && newState >= Fragment.Resumed) {
                f.OnResume ();
                f.state = Fragment.Resumed;
                f.childManager?.DispatchState (Fragment.Resumed);
            }

            // Down
            if (f.state > Fragment.Started && newState < Fragment.Resumed) {
                f.childManager?.DispatchState (Fragment.Started);
                f.OnPause ();
                f.state = Fragment.Started;
            }
            if (f.state > Fragment.ViewCreated && newState < Fragment.Started) {
                f.childManager?.DispatchState (Fragment.ViewCreated);
                f.OnStop ();
                f.PerformStop ();
                f.state = Fragment.ViewCreated;
            }
            if (f.state > Fragment.Created && newState < Fragment.ViewCreated) {
                f.childManager?.DispatchState (Fragment.Created);
                f.OnDestroyView ();
                f.PerformDestroyView ();
                var view = f.View;
                if (view != null && f.container != null)
                    f.container.RemoveView (view);
                f.View = null;
                f.container = null;
                f.state = Fragment.Created;
            }
            if (f.state > Fragment.Attached && newState < Fragment.Created) {
                f.childManager?.DispatchState (Fragment.Attached);
                f.OnDestroy ();
                f.state = Fragment.Attached;
            }
            if (f.state > Fragment.Initializing && newState < Fragment.Attached) {
                f.childManager?.DispatchState (Fragment.Initializing);
                f.childManager = null;
                f.OnDetach ();
                f.state = Fragment.Initializing;
                f.host = null;
            }
        }

        /// <summary>
        /// The container view with the id: a view group already in the host's views, or else the
        /// frame the host's view lookup keeps for that id.
        /// </summary>
        Android.Views.ViewGroup FindContainer (int id)
        {
            if (id == 0)
                return null;
            if (parentHost != null) {
                var root = parentHost.View;
                if (root == null)
                    return null;
                return root.FindViewById<Android.Views.ViewGroup> (id) ?? root.FindViewById<Android.Widget.FrameLayout> (id);
            }
            if (activityHost == null)
                return null;
            return activityHost.FindViewById<Android.Views.ViewGroup> (id) ?? activityHost.FindViewById<Android.Widget.FrameLayout> (id);
        }

        internal bool Deliver (Func<Fragment, bool> action)
        {
            foreach (var f in active.ToList ()) {
                if (action (f))
                    return true;
                if (f.childManager != null && f.childManager.Deliver (action))
                    return true;
            }
            return false;
        }
    }
}
