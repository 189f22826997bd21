// Stands in for AndroidX.Fragment.App.FragmentTransaction (Xamarin.AndroidX.Fragment): a set of
// fragment operations (add, replace, remove, attach, detach, show, hide) carried out together when
// committed. Here a commit is carried out at once (Commit behaves like CommitNow), except while the
// host dispatches a user's input (Looper.Dispatch), after which it runs, as a device's main looper
// runs it; animations and transitions are recorded but not played.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace AndroidX.Fragment.App
{
    enum OpCommand { Add, Remove, Attach, Detach, Show, Hide }

    sealed class Op
    {
        public OpCommand Command;
        public Fragment Fragment;
        public int ContainerId;
        public string Tag;
    }

    [Register ("androidx/fragment/app/FragmentTransaction", DoNotGenerateAcw = true)]
    public abstract class FragmentTransaction : Java.Lang.Object
    {
        public const int TransitNone = 0;
        public const int TransitFragmentOpen = 4097;
        public const int TransitFragmentClose = 8194;
        public const int TransitFragmentFade = 4099;

        internal readonly List<Op> Ops = new List<Op> ();
        internal bool AddToBackStackRequested;
        internal string Name;
        bool allowAddToBackStack = true;
        bool committed;

        public bool IsEmpty => Ops.Count == 0;

        public bool IsAddToBackStackAllowed => allowAddToBackStack;

        internal int EnterAnimation, ExitAnimation, PopEnterAnimation, PopExitAnimation, Transition;

        FragmentTransaction AddOp (OpCommand command, Fragment fragment, int containerId = 0, string tag = null)
        {
            if (fragment == null)
                throw new Java.Lang.NullPointerException ("fragment");
            if (tag != null && fragment.Tag != null && fragment.Tag != tag)
                throw new Java.Lang.IllegalStateException ($"Can't change tag of fragment {fragment}: was {fragment.Tag} now {tag}");
            if (containerId != 0 && fragment.containerId != 0 && fragment.containerId != containerId && fragment.manager != null)
                throw new Java.Lang.IllegalStateException ($"Can't change container ID of fragment {fragment}");
            Ops.Add (new Op { Command = command, Fragment = fragment, ContainerId = containerId, Tag = tag });
            return this;
        }

        public FragmentTransaction Add (Fragment fragment, string tag) => AddOp (OpCommand.Add, fragment, 0, tag);

        public FragmentTransaction Add (int containerViewId, Fragment fragment) => AddOp (OpCommand.Add, fragment, containerViewId);

        public FragmentTransaction Add (int containerViewId, Fragment fragment, string tag) => AddOp (OpCommand.Add, fragment, containerViewId, tag);

        public FragmentTransaction Replace (int containerViewId, Fragment fragment) => Replace (containerViewId, fragment, null);

        /// <summary>Removes every fragment added to the container, then adds this one.</summary>
        public FragmentTransaction Replace (int containerViewId, Fragment fragment, string tag)
        {
            if (containerViewId == 0)
                throw new Java.Lang.IllegalArgumentException ("Must use non-zero containerViewId");
            Ops.Add (new Op { Command = OpCommand.Remove, Fragment = null, ContainerId = containerViewId });
            return AddOp (OpCommand.Add, fragment, containerViewId, tag);
        }

        public FragmentTransaction Remove (Fragment fragment) => AddOp (OpCommand.Remove, fragment);

        public FragmentTransaction Attach (Fragment fragment) => AddOp (OpCommand.Attach, fragment);

        public FragmentTransaction Detach (Fragment fragment) => AddOp (OpCommand.Detach, fragment);

        public FragmentTransaction Show (Fragment fragment) => AddOp (OpCommand.Show, fragment);

        public FragmentTransaction Hide (Fragment fragment) => AddOp (OpCommand.Hide, fragment);

        public FragmentTransaction SetCustomAnimations (int enter, int exit) => SetCustomAnimations (enter, exit, 0, 0);

        public FragmentTransaction SetCustomAnimations (int enter, int exit, int popEnter, int popExit)
        {
            EnterAnimation = enter;
            ExitAnimation = exit;
            PopEnterAnimation = popEnter;
            PopExitAnimation = popExit;
            return this;
        }

        public FragmentTransaction SetTransition (int transit)
        {
            Transition = transit;
            return this;
        }

        /// <summary>
        /// The flag is ignored in this stub. In AndroidX it lets the manager reorder and merge the
        /// operations of transactions that run together.
        /// </summary>
        public FragmentTransaction SetReorderingAllowed (bool reorderingAllowed) => this;

        /// <summary>
        /// Nothing is recorded in this stub. In AndroidX this adds an operation that makes the
        /// fragment the manager's primary navigation fragment.
        /// </summary>
        public FragmentTransaction SetPrimaryNavigationFragment (Fragment fragment) => this;

        public FragmentTransaction AddToBackStack (string name)
        {
            if (!allowAddToBackStack)
                throw new Java.Lang.IllegalStateException ("This FragmentTransaction is not allowed to be added to the back stack.");
            AddToBackStackRequested = true;
            Name = name;
            return this;
        }

        public FragmentTransaction DisallowAddToBackStack ()
        {
            if (AddToBackStackRequested)
                throw new Java.Lang.IllegalStateException ("This transaction is already being added to the back stack");
            allowAddToBackStack = false;
            return this;
        }

        public int Commit () => CommitLater ();

        public int CommitAllowingStateLoss ()
        {
            AllowingStateLoss = true;
            return CommitLater ();
        }

        /// <summary>Committed allowing state loss: dropped, as AndroidX drops it, when its manager is destroyed by the time it runs.</summary>
        internal bool AllowingStateLoss { get; private set; }

        int CommitLater ()
        {
            if (committed)
                throw new Java.Lang.IllegalStateException ("commit already called");
            // The back stack entry's id is not known until the transaction runs.
            if (Android.OS.Looper.PostAfterMessage (() => CommitInternal ()))
                return -1;
            return CommitInternal ();
        }

        public void CommitNow ()
        {
            DisallowAddToBackStack ();
            CommitInternal ();
        }

        /// <summary>
        /// This does the same as CommitNow and leaves AllowingStateLoss false, so the transaction
        /// is not dropped when its manager is destroyed. In AndroidX it also skips the check that
        /// throws once the manager's state is saved.
        /// </summary>
        public void CommitNowAllowingStateLoss () => CommitNow ();

        int CommitInternal ()
        {
            if (committed)
                throw new Java.Lang.IllegalStateException ("commit already called");
            committed = true;
            return DoCommit ();
        }

        internal abstract int DoCommit ();
    }

    /// <summary>The transaction a FragmentManager hands out.</summary>
    sealed class BackStackRecord : FragmentTransaction
    {
        readonly FragmentManager manager;
        static int nextId;

        public BackStackRecord (FragmentManager manager)
        {
            this.manager = manager;
        }

        internal override int DoCommit ()
        {
            // A replace's removal stands for the fragments in that container at the time it runs.
            var expanded = new List<Op> ();
            foreach (var op in Ops) {
                if (op.Command == OpCommand.Remove && op.Fragment == null) {
                    foreach (var f in manager.Fragments.Where (f => f.containerId == op.ContainerId))
                        expanded.Add (new Op { Command = OpCommand.Remove, Fragment = f, ContainerId = op.ContainerId });
                } else
                    expanded.Add (op);
            }
            Ops.Clear ();
            Ops.AddRange (expanded);
            manager.Commit (this);
            return AddToBackStackRequested ? nextId++ : -1;
        }

        /// <summary>The operations that undo this transaction, last first.</summary>
        internal IEnumerable<Op> Reversed ()
        {
            for (int i = Ops.Count - 1; i >= 0; i--) {
                var op = Ops [i];
                OpCommand undo = op.Command switch {
                    OpCommand.Add => OpCommand.Remove,
                    OpCommand.Remove => OpCommand.Add,
                    OpCommand.Attach => OpCommand.Detach,
                    OpCommand.Detach => OpCommand.Attach,
                    OpCommand.Show => OpCommand.Hide,
                    _ => OpCommand.Show,
                };
                yield return new Op { Command = undo, Fragment = op.Fragment, ContainerId = op.ContainerId, Tag = op.Tag };
            }
        }
    }
}
