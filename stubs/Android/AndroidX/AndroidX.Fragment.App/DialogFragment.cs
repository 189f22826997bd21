// Stands in for AndroidX.Fragment.App.DialogFragment (Xamarin.AndroidX.Fragment): a fragment shown as
// a dialog. Show adds it to a fragment manager; OnCreateDialog makes its dialog before its view, the
// dialog is shown when the fragment starts, hidden when it stops and dismissed when its view goes;
// dismissing the dialog removes the fragment. Added into a container view it shows as a plain
// fragment instead.
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace AndroidX.Fragment.App
{
    [Register ("androidx/fragment/app/DialogFragment", DoNotGenerateAcw = true)]
    public class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener
    {
        public const int StyleNormal = 0;
        public const int StyleNoTitle = 1;
        public const int StyleNoFrame = 2;
        public const int StyleNoInput = 3;

        Dialog dialog;
        bool dismissed;
        bool shownByMe;
        bool viewDestroyed;
        bool cancelable = true;

        public DialogFragment ()
        {
        }

        protected DialogFragment (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
        }

        public Dialog Dialog => dialog;

        public bool ShowsDialog { get; set; } = true;

        public int Theme { get; private set; }

        public int Style { get; private set; }

        public bool Cancelable {
            get => cancelable;
            set {
                cancelable = value;
                dialog?.SetCancelable (value);
            }
        }

        /// <summary>
        /// Unlike AndroidX, StyleNoFrame and StyleNoInput pick no panel theme here; only a non-zero
        /// theme argument changes Theme.
        /// </summary>
        public void SetStyle (int style, int theme)
        {
            Style = style;
            if (theme != 0)
                Theme = theme;
        }

        public Dialog RequireDialog () => dialog ?? throw new Java.Lang.IllegalStateException ($"DialogFragment {this} does not have a Dialog.");

        public virtual void Show (FragmentManager manager, string tag)
        {
            dismissed = false;
            shownByMe = true;
            manager.BeginTransaction ().Add (this, tag).Commit ();
        }

        public virtual int Show (FragmentTransaction transaction, string tag)
        {
            dismissed = false;
            shownByMe = true;
            transaction.Add (this, tag);
            viewDestroyed = false;
            return transaction.Commit ();
        }

        public void ShowNow (FragmentManager manager, string tag)
        {
            dismissed = false;
            shownByMe = true;
            manager.BeginTransaction ().Add (this, tag).CommitNow ();
        }

        public virtual void Dismiss () => DismissInternal (false);

        public virtual void DismissAllowingStateLoss () => DismissInternal (false);

        /// <summary>As AndroidX does, a dismissal the code asks for calls OnDismiss itself (the dialog's listener is taken off first).</summary>
        void DismissInternal (bool fromOnDismiss)
        {
            if (dismissed)
                return;
            dismissed = true;
            shownByMe = false;
            if (dialog != null) {
                dialog.SetOnDismissListener (null);
                dialog.Dismiss ();
                if (!fromOnDismiss)
                    OnDismiss (dialog);
            }
            viewDestroyed = true;
            var manager = FragmentManager;
            // Dismiss also commits the removal allowing state loss here, so a destroyed manager
            // drops it silently; AndroidX's Dismiss uses Commit, which throws once state is saved.
            if (manager != null)
                manager.BeginTransaction ().Remove (this).CommitAllowingStateLoss ();
        }

        public virtual Dialog OnCreateDialog (Bundle savedInstanceState)
        {
            return new Dialog (RequireContext (), Theme);
        }

        public virtual void OnCancel (IDialogInterface dialog) { }

        public virtual void OnDismiss (IDialogInterface dialog)
        {
            if (!viewDestroyed)
                DismissInternal (true);
        }

        public override LayoutInflater OnGetLayoutInflater (Bundle savedInstanceState)
        {
            var inflater = base.OnGetLayoutInflater (savedInstanceState);
            if (!ShowsDialog)
                return inflater;
            dialog = OnCreateDialog (savedInstanceState);
            if (dialog != null) {
                SetupDialog (dialog, Style);
                return LayoutInflater.From (dialog.Context);
            }
            return inflater;
        }

        public virtual void SetupDialog (Dialog dialog, int style)
        {
            // StyleNoInput only drops the title here; AndroidX also makes the dialog's window not
            // focusable and not touchable.
            if (style == StyleNoTitle || style == StyleNoFrame || style == StyleNoInput)
                dialog.RequestWindowFeature ((int) WindowFeatures.NoTitle);
        }

        internal override void PerformAttach ()
        {
            if (!shownByMe)
                dismissed = false;
        }

        /// <summary>A dialog fragment added into a container view shows as a plain fragment, not as a dialog.</summary>
        internal override void PerformCreate ()
        {
            ShowsDialog = containerId == 0;
        }

        internal override void PerformViewCreated (Bundle savedInstanceState)
        {
            if (!ShowsDialog || dialog == null)
                return;
            var view = View;
            if (view != null && view.Parent == null)
                dialog.SetContentView (view);
            dialog.SetCancelable (cancelable);
            dialog.SetOnCancelListener (this);
            dialog.SetOnDismissListener (this);
        }

        internal override void PerformStart ()
        {
            if (dialog != null) {
                viewDestroyed = false;
                dialog.Show ();
            }
        }

        internal override void PerformStop ()
        {
            dialog?.Hide ();
        }

        internal override void PerformDestroyView ()
        {
            if (dialog != null) {
                viewDestroyed = true;
                dialog.SetOnDismissListener (null);
                dialog.Dismiss ();
                if (!dismissed)
                    OnDismiss (dialog);
                dialog = null;
            }
        }
    }
}
