// Stands in for AndroidX.AppCompat.App.AlertDialog and its Builder (Xamarin.AndroidX.AppCompat): a
// dialog with a title, a message or custom view, a list of items and up to three buttons. Plain:
// its buttons are plain buttons (present even when not set, as on a device, where they are only
// hidden); clicking one runs its handler and closes the dialog. A list's item click runs the item
// handler or listener. Shown, it lays these out in its window as Android.App.AlertDialog does.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Widget;

namespace AndroidX.AppCompat.App
{
    [Register ("androidx/appcompat/app/AlertDialog", DoNotGenerateAcw = true)]
    public class AlertDialog : AppCompatDialog, IDialogInterface
    {
        readonly Dictionary<int, Button> buttons = new Dictionary<int, Button> ();
        readonly Dictionary<int, EventHandler<DialogClickEventArgs>> handlers = new Dictionary<int, EventHandler<DialogClickEventArgs>> ();

        protected AlertDialog (Context context)
            : base (context)
        {
        }

        protected AlertDialog (Context context, int themeResId)
            : base (context, themeResId)
        {
        }

        protected AlertDialog (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
        }

        TextView messageView;

        public string Message { get; private set; }

        public Android.Views.View View { get; private set; }

        public ListView ListView { get; private set; }

        public void SetMessage (string message)
        {
            Message = message;
            if (messageView != null)
                messageView.Text = message;
        }

        public void SetMessage (Java.Lang.ICharSequence message) => SetMessage (message?.ToString ());

        public void SetView (Android.Views.View view) => View = view;

        /// <summary>
        /// The icon id is ignored and nothing is shown, unlike the real dialog, which puts the icon
        /// beside the title.
        /// </summary>
        public void SetIcon (int resId) { }

        public void SetButton (int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
        {
            var button = GetButton (whichButton);
            button.Text = text;
            button.Visibility = Android.Views.ViewStates.Visible;
            handlers [whichButton] = handler;
        }

        /// <summary>
        /// The button (positive -1, negative -2, neutral -3), hidden until it is set; its click
        /// listener runs its handler and closes the dialog (a listener the code sets replaces it).
        /// </summary>
        public Button GetButton (int whichButton)
        {
            // Any whichButton value gets a new hidden button, even before the dialog is shown. In
            // AppCompat, an unknown value gives null, and so do all three values until the dialog
            // has installed its content.
            if (!buttons.TryGetValue (whichButton, out var button)) {
                button = new Button (Context ?? Android.App.Application.Context);
                button.Visibility = Android.Views.ViewStates.Gone;
                button.SetOnClickListener (new Android.App.AlertDialog.ButtonHandler (() => {
                    if (handlers.TryGetValue (whichButton, out var handler))
                        handler?.Invoke (this, new DialogClickEventArgs (whichButton));
                    Dismiss ();
                }));
                buttons [whichButton] = button;
            }
            return button;
        }

        protected override void OnCreate (Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate (savedInstanceState);
            messageView = new TextView (Context ?? Android.App.Application.Context) { Text = Message };
            InstallAlertContent (messageView, View, ListView, GetButton ((int) DialogButtonType.Neutral), GetButton ((int) DialogButtonType.Negative), GetButton ((int) DialogButtonType.Positive));
        }

        internal void SetList (ListView list) => ListView = list;

        [Register ("androidx/appcompat/app/AlertDialog$Builder", DoNotGenerateAcw = true)]
        public class Builder : Java.Lang.Object
        {
            readonly List<Action<AlertDialog>> steps = new List<Action<AlertDialog>> ();
            readonly int themeResId;
            bool cancelable = true;
            IDialogInterfaceOnDismissListener dismissListener;
            IDialogInterfaceOnCancelListener cancelListener;
            IDialogInterfaceOnKeyListener keyListener;

            public Builder (Context context)
                : this (context, 0)
            {
            }

            public Builder (Context context, int themeResId)
            {
                Context = context ?? throw new ArgumentNullException (nameof (context));
                this.themeResId = themeResId;
            }

            protected Builder (IntPtr javaReference, JniHandleOwnership transfer)
                : base (javaReference, transfer)
            {
            }

            public Context Context { get; }

            Builder Step (Action<AlertDialog> step)
            {
                steps.Add (step);
                return this;
            }

            public Builder SetTitle (string title) => Step (d => d.SetTitle (title));

            public Builder SetTitle (int titleId) => Step (d => d.SetTitle (titleId));

            public Builder SetTitle (Java.Lang.ICharSequence title) => Step (d => d.SetTitle (title));

            public Builder SetMessage (string message) => Step (d => d.SetMessage (message));

            public Builder SetMessage (int messageId) => Step (d => d.SetMessage (Context.GetString (messageId)));

            public Builder SetMessage (Java.Lang.ICharSequence message) => Step (d => d.SetMessage (message));

            /// <summary>
            /// The icon id is dropped without being recorded, so the built dialog never shows an
            /// icon, unlike the real builder.
            /// </summary>
            public Builder SetIcon (int iconId) => this;

            public Builder SetView (Android.Views.View view) => Step (d => d.SetView (view));

            public Builder SetView (int layoutResId) => Step (d => d.SetView (Android.Views.LayoutInflater.From (Context).Inflate (layoutResId, null)));

            public Builder SetCancelable (bool cancelable)
            {
                this.cancelable = cancelable;
                return this;
            }

            public Builder SetOnDismissListener (IDialogInterfaceOnDismissListener onDismissListener)
            {
                dismissListener = onDismissListener;
                return this;
            }

            public Builder SetOnCancelListener (IDialogInterfaceOnCancelListener onCancelListener)
            {
                cancelListener = onCancelListener;
                return this;
            }

            public Builder SetOnKeyListener (IDialogInterfaceOnKeyListener onKeyListener)
            {
                keyListener = onKeyListener;
                return this;
            }

            public Builder SetPositiveButton (string text, EventHandler<DialogClickEventArgs> handler) => Step (d => d.SetButton ((int) DialogButtonType.Positive, text, handler));

            public Builder SetPositiveButton (int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton (Context.GetString (textId), handler);

            public Builder SetPositiveButton (string text, IDialogInterfaceOnClickListener listener) => SetPositiveButton (text, Handler (listener));

            public Builder SetNegativeButton (string text, EventHandler<DialogClickEventArgs> handler) => Step (d => d.SetButton ((int) DialogButtonType.Negative, text, handler));

            public Builder SetNegativeButton (int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton (Context.GetString (textId), handler);

            public Builder SetNegativeButton (string text, IDialogInterfaceOnClickListener listener) => SetNegativeButton (text, Handler (listener));

            public Builder SetNeutralButton (string text, EventHandler<DialogClickEventArgs> handler) => Step (d => d.SetButton ((int) DialogButtonType.Neutral, text, handler));

            public Builder SetItems (string[] items, EventHandler<DialogClickEventArgs> handler) => Step (d => d.SetList (ListOf (d, items, handler, true)));

            public Builder SetItems (string[] items, IDialogInterfaceOnClickListener listener) => SetItems (items, Handler (listener));

            /// <summary>A single-choice list: clicking an item tells the listener (the dialog stays open).</summary>
            public Builder SetSingleChoiceItems (string[] items, int checkedItem, IDialogInterfaceOnClickListener listener) => SetSingleChoiceItems (items, checkedItem, Handler (listener));

            /// <summary>
            /// checkedItem is ignored, so no item starts out checked, unlike the real builder,
            /// which marks that item as checked.
            /// </summary>
            public Builder SetSingleChoiceItems (string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler) => Step (d => d.SetList (ListOf (d, items, handler, false)));

            /// <summary>A multi-choice list: clicking an item flips its entry in checkedItems and tells the listener.</summary>
            public Builder SetMultiChoiceItems (string[] items, bool[] checkedItems, IDialogInterfaceOnMultiChoiceClickListener listener)
            {
                return SetMultiChoiceItems (items, checkedItems, listener == null ? null : (EventHandler<DialogMultiChoiceClickEventArgs>) ((s, e) => listener.OnClick ((IDialogInterface) s, e.Which, e.IsChecked)));
            }

            public Builder SetMultiChoiceItems (string[] items, bool[] checkedItems, EventHandler<DialogMultiChoiceClickEventArgs> handler)
            {
                return Step (d => {
                    var list = ListOf (d, items, null, false);
                    list.ItemClick += (s, e) => {
                        bool isChecked = false;
                        if (checkedItems != null && e.Position < checkedItems.Length) {
                            checkedItems [e.Position] = !checkedItems [e.Position];
                            isChecked = checkedItems [e.Position];
                        }
                        handler?.Invoke (d, new DialogMultiChoiceClickEventArgs (e.Position, isChecked));
                    };
                    d.SetList (list);
                });
            }

            static EventHandler<DialogClickEventArgs> Handler (IDialogInterfaceOnClickListener listener)
            {
                return listener == null ? null : (EventHandler<DialogClickEventArgs>) ((s, e) => listener.OnClick ((IDialogInterface) s, e.Which));
            }

            ListView ListOf (AlertDialog dialog, string[] items, EventHandler<DialogClickEventArgs> handler, bool dismiss)
            {
                var list = new ListView (Context) { Adapter = new ArrayAdapter<string> (Context, 0, items ?? new string [0]) };
                if (handler != null)
                    list.ItemClick += (s, e) => {
                        handler (dialog, new DialogClickEventArgs (e.Position));
                        if (dismiss)
                            dialog.Dismiss ();
                    };
                return list;
            }

            public virtual AlertDialog Create ()
            {
                var dialog = new AlertDialog (Context, themeResId);
                dialog.SetCancelable (cancelable);
                if (dismissListener != null)
                    dialog.SetOnDismissListener (dismissListener);
                if (cancelListener != null)
                    dialog.SetOnCancelListener (cancelListener);
                if (keyListener != null)
                    dialog.SetOnKeyListener (keyListener);
                foreach (var step in steps)
                    step (dialog);
                return dialog;
            }

            public AlertDialog Show ()
            {
                var dialog = Create ();
                dialog.Show ();
                return dialog;
            }
        }
    }
}
