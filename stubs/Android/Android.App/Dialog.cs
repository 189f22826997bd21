// Stands in for Mono.Android's Android.App.Dialog, AlertDialog, AlertDialog.Builder and
// Android.Content.IDialogInterface with its listeners (dialog windows). Plain: Show and Dismiss run
// the dialog's callbacks and listeners and add its window to the dialogs on the screen (Showing) or
// take it away; its window's decor view holds its content (an alert dialog's title, message, custom
// view, list and buttons, as a device lays them out); its buttons are plain buttons whose click
// runs the handler. A dialog that asks for an action bar shows its options menu's items above its
// content as buttons, whose click selects the item.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.Content
{
    [Register ("android/content/DialogInterface", "", "Android.Content.IDialogInterfaceInvoker")]
    public interface IDialogInterface : IJavaObject
    {
        void Cancel ();
        void Dismiss ();
    }

    [Register ("android/content/DialogInterface$OnClickListener", "", "Android.Content.IDialogInterfaceOnClickListenerInvoker")]
    public interface IDialogInterfaceOnClickListener : IJavaObject
    {
        void OnClick (IDialogInterface dialog, int which);
    }

    [Register ("android/content/DialogInterface$OnMultiChoiceClickListener", "", "Android.Content.IDialogInterfaceOnMultiChoiceClickListenerInvoker")]
    public interface IDialogInterfaceOnMultiChoiceClickListener : IJavaObject
    {
        void OnClick (IDialogInterface dialog, int which, bool isChecked);
    }

    [Register ("android/content/DialogInterface$OnDismissListener", "", "Android.Content.IDialogInterfaceOnDismissListenerInvoker")]
    public interface IDialogInterfaceOnDismissListener : IJavaObject
    {
        void OnDismiss (IDialogInterface dialog);
    }

    [Register ("android/content/DialogInterface$OnCancelListener", "", "Android.Content.IDialogInterfaceOnCancelListenerInvoker")]
    public interface IDialogInterfaceOnCancelListener : IJavaObject
    {
        void OnCancel (IDialogInterface dialog);
    }

    [Register ("android/content/DialogInterface$OnShowListener", "", "Android.Content.IDialogInterfaceOnShowListenerInvoker")]
    public interface IDialogInterfaceOnShowListener : IJavaObject
    {
        void OnShow (IDialogInterface dialog);
    }

    [Register ("android/content/DialogInterface$OnKeyListener", "", "Android.Content.IDialogInterfaceOnKeyListenerInvoker")]
    public interface IDialogInterfaceOnKeyListener : IJavaObject
    {
        bool OnKey (IDialogInterface dialog, [GeneratedEnum] Keycode keyCode, KeyEvent e);
    }

    public enum DialogButtonType
    {
        Negative = -2,
        Neutral = -3,
        Positive = -1,
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs (int which) { Which = which; }
        public int Which { get; }
    }

    public class DialogMultiChoiceClickEventArgs : EventArgs
    {
        public DialogMultiChoiceClickEventArgs (int which, bool isChecked) { Which = which; IsChecked = isChecked; }
        public int Which { get; }
        public bool IsChecked { get; }
    }
}

namespace Android.App
{
    [Register ("android/app/Dialog", DoNotGenerateAcw = true)]
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        static readonly List<Dialog> showing = new List<Dialog> ();
        readonly ViewLookupHolder views;
        TextView titleView;
        IDialogInterfaceOnDismissListener dismissListener;
        IDialogInterfaceOnCancelListener cancelListener;
        IDialogInterfaceOnShowListener showListener;
        IDialogInterfaceOnKeyListener keyListener;
        bool created;
        Window window;
        LinearLayout actionBar;

        public Dialog (Context context)
        {
            Context = context;
            views = new ViewLookupHolder (context);
        }

        /// <summary>
        /// The theme is ignored in this stub; Android wraps the dialog's context in that theme.
        /// </summary>
        public Dialog (Context context, int themeResId)
            : this (context)
        {
        }

        protected Dialog (Context context, bool cancelable, IDialogInterfaceOnCancelListener cancelListener)
            : this (context)
        {
            Cancelable = cancelable;
            this.cancelListener = cancelListener;
        }

        protected Dialog (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
            views = new ViewLookupHolder (Android.App.Application.Context);
        }

        public Context Context { get; }
        public bool IsShowing { get; private set; }
        public bool Cancelable { get; private set; } = true;
        public bool CanceledOnTouchOutside { get; private set; } = true;
        public Window Window => window ??= new Window (Context ?? Application.Context);
        public Activity OwnerActivity { get; set; }
        public LayoutInflater LayoutInflater => LayoutInflater.From (Context);
        /// <summary>
        /// Always null in this stub; Android gives the view that has focus in the dialog's window.
        /// </summary>
        public View CurrentFocus => null;

        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;
        public event EventHandler ShowEvent;
        public event EventHandler<KeyEventArgs> KeyPress;

        protected virtual void OnCreate (Bundle savedInstanceState) { }
        protected virtual void OnStart () { }
        protected virtual void OnStop () { }
        public virtual void OnBackPressed () { if (Cancelable) Cancel (); }
        public virtual bool OnKeyDown ([GeneratedEnum] Keycode keyCode, KeyEvent e) => false;
        public virtual void OnAttachedToWindow () { }
        public virtual void OnDetachedFromWindow () { }
        public virtual void OnWindowFocusChanged (bool hasFocus) { }
        /// <summary>
        /// Always false in this stub, so CanceledOnTouchOutside has no effect; Android cancels a
        /// cancelable, showing dialog when the user touches outside its window.
        /// </summary>
        public virtual bool OnTouchEvent (MotionEvent e) => false;
        public virtual bool OnMenuItemSelected (int featureId, IMenuItem item) => false;
        public virtual bool OnCreateOptionsMenu (IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu (IMenu menu) => true;
        public virtual bool OnOptionsItemSelected (IMenuItem item) => false;
        /// <summary>
        /// Null in this stub even after RequestWindowFeature asks for an action bar; Android gives
        /// the dialog's action bar then.
        /// </summary>
        public ActionBar ActionBar => null;

        /// <summary>
        /// Not a Mono.Android member: the dialogs on the screen, the one shown last (the top one)
        /// last, as the device's window manager keeps their windows. The host's launcher acts on them.
        /// </summary>
        public static IList<Dialog> Showing {
            get { lock (showing) return showing.ToArray (); }
        }

        void OnScreen (bool shown)
        {
            lock (showing) {
                showing.Remove (this);
                if (shown)
                    showing.Add (this);
            }
        }

        public virtual void Show ()
        {
            if (IsShowing)
                return;
            if (!created) {
                created = true;
                OnCreate (null);
                if (actionBar != null) {
                    var menu = new PlainMenu ();
                    menu.Changed = () => ShowActions (menu);
                    OnCreateOptionsMenu (menu);
                    OnPrepareOptionsMenu (menu);
                    ShowActions (menu);
                }
            }
            IsShowing = true;
            OnScreen (true);
            OnStart ();
            OnAttachedToWindow ();
            showListener?.OnShow (this);
            ShowEvent?.Invoke (this, EventArgs.Empty);
        }

        public virtual void Dismiss ()
        {
            if (!IsShowing)
                return;
            IsShowing = false;
            OnScreen (false);
            OnStop ();
            OnDetachedFromWindow ();
            dismissListener?.OnDismiss (this);
            DismissEvent?.Invoke (this, EventArgs.Empty);
        }

        public virtual void Cancel ()
        {
            cancelListener?.OnCancel (this);
            CancelEvent?.Invoke (this, EventArgs.Empty);
            Dismiss ();
        }

        /// <summary>
        /// As on Android, no OnStop or dismiss listener runs. In this stub a later Show then runs
        /// OnStart, OnAttachedToWindow and the show listeners again, while Android only makes the
        /// hidden window visible again.
        /// </summary>
        public void Hide ()
        {
            IsShowing = false;
            OnScreen (false);
        }

        public void SetTitle (int titleId) => SetTitle (Context?.GetString (titleId));
        public virtual void SetTitle (string title)
        {
            Title = title;
            if (titleView != null)
                titleView.Text = title;
        }
        /// <summary>
        /// Unlike the string overload, this one leaves a title that is already on screen unchanged;
        /// on Android either overload updates the shown title.
        /// </summary>
        public void SetTitle (Java.Lang.ICharSequence title) => Title = title?.ToString ();
        public string Title { get; private set; }
        public void SetCancelable (bool flag) => Cancelable = flag;
        public void SetCanceledOnTouchOutside (bool cancel) => CanceledOnTouchOutside = cancel;
        public void SetOnDismissListener (IDialogInterfaceOnDismissListener listener) => dismissListener = listener;
        public void SetOnCancelListener (IDialogInterfaceOnCancelListener listener) => cancelListener = listener;
        public void SetOnShowListener (IDialogInterfaceOnShowListener listener) => showListener = listener;
        public void SetOnKeyListener (IDialogInterfaceOnKeyListener onKeyListener) => keyListener = onKeyListener;
        /// <summary>
        /// Always true in this stub, and only the action bar feature has any effect. Android throws
        /// if a feature is requested after content has been added; this stub does not check for
        /// that.
        /// </summary>
        public bool RequestWindowFeature (int featureId)
        {
            if (featureId == (int) WindowFeatures.ActionBar)
                actionBar ??= new LinearLayout (Context);
            return true;
        }

        /// <summary>The action bar's buttons: one a visible item of the options menu.</summary>
        void ShowActions (IMenu menu)
        {
            actionBar.RemoveAllViews ();
            for (int i = 0; i < menu.Size (); i++) {
                var item = menu.GetItem (i);
                if (!item.IsVisible)
                    continue;
                var button = new Button (Context) { Text = item.TitleFormatted?.ToString (), Enabled = item.IsEnabled };
                button.Click += (sender, e) => OnMenuItemSelected ((int) WindowFeatures.OptionsPanel, item);
                actionBar.AddView (button);
            }
        }

        public virtual void SetContentView (int layoutResID) => SetContentView (LayoutInflater.Inflate (layoutResID, null));
        /// <summary>
        /// The layout params are dropped in this stub; Android lays the view out with them.
        /// </summary>
        public virtual void SetContentView (View view, ViewGroup.LayoutParams @params) => SetContentView (view);

        /// <summary>The content goes into the dialog's window (its decor view) and is where FindViewById looks.</summary>
        public virtual void SetContentView (View view)
        {
            views.Lookup.SetContent (view);
            var decor = (ViewGroup) Window.DecorView;
            decor.RemoveAllViews ();
            if (actionBar != null) {
                var content = new LinearLayout (Context) { Orientation = Orientation.Vertical };
                (actionBar.Parent as ViewGroup)?.RemoveView (actionBar);
                content.AddView (actionBar);
                decor.AddView (content);
                decor = content;
            }
            if (view != null)
                decor.AddView (view);
        }

        /// <summary>
        /// As a device's alert dialog fills its window when it is first shown: the title, the
        /// message, the custom view and the list, then the button bar (neutral, negative, positive).
        /// </summary>
        internal void InstallAlertContent (TextView message, View custom, ListView list, params Button[] buttons)
        {
            var content = new LinearLayout (Context) { Orientation = Orientation.Vertical };
            titleView = new TextView (Context) { Text = Title };
            content.AddView (titleView);
            content.AddView (message);
            if (custom != null)
                content.AddView (custom);
            if (list != null)
                content.AddView (list);
            var bar = new LinearLayout (Context);
            foreach (var button in buttons)
                bar.AddView (button);
            content.AddView (bar);
            SetContentView (content);
        }
        public View FindViewById (int id) => views.Lookup.Find<View> (id);
        public T FindViewById<T> (int id) where T : View => views.Lookup.Find<T> (id);

        /// <summary>What happens when the user presses a key while the dialog shows.</summary>
        public bool DispatchKeyEvent (KeyEvent e)
        {
            if (keyListener != null && keyListener.OnKey (this, e.KeyCode, e))
                return true;
            if (KeyPress != null) {
                var args = new KeyEventArgs (true, e.KeyCode, e);
                KeyPress (this, args);
                if (args.Handled)
                    return true;
            }
            if (e.KeyCode == Keycode.Back && e.Action == KeyEventActions.Up) {
                OnBackPressed ();
                return true;
            }
            return OnKeyDown (e.KeyCode, e);
        }

        public class KeyEventArgs : EventArgs
        {
            public KeyEventArgs (bool handled, Keycode keyCode, KeyEvent e) { Handled = handled; KeyCode = keyCode; Event = e; }
            public bool Handled { get; set; }
            public Keycode KeyCode { get; }
            public KeyEvent Event { get; }
        }

        sealed class ViewLookupHolder
        {
            public ViewLookupHolder (Context context) { Lookup = new ViewLookup (context); }
            public ViewLookup Lookup { get; }
        }
    }

    [Register ("android/app/AlertDialog", DoNotGenerateAcw = true)]
    public class AlertDialog : Dialog
    {
        readonly Dictionary<int, Button> buttons = new Dictionary<int, Button> ();
        readonly Dictionary<int, EventHandler<DialogClickEventArgs>> handlers = new Dictionary<int, EventHandler<DialogClickEventArgs>> ();

        protected AlertDialog (Context context) : base (context) { }
        protected AlertDialog (Context context, int themeResId) : base (context, themeResId) { }
        protected AlertDialog (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        TextView messageView;

        public string Message { get; private set; }
        public View View { get; private set; }
        public ListView ListView { get; private set; }

        public void SetMessage (string message)
        {
            Message = message;
            if (messageView != null)
                messageView.Text = message;
        }

        public void SetMessage (Java.Lang.ICharSequence message) => SetMessage (message?.ToString ());
        public void SetView (View view) => View = view;
        /// <summary>
        /// Both SetIcon overloads do nothing in this stub; Android shows the icon beside the title.
        /// </summary>
        public void SetIcon (int resId) { }
        public void SetIcon (Android.Graphics.Drawables.Drawable icon) { }

        public void SetButton (int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
        {
            var button = GetButton (whichButton);
            button.Text = text;
            button.Visibility = ViewStates.Visible;
            handlers [whichButton] = handler;
        }

        public void SetButton (int whichButton, string text, IDialogInterfaceOnClickListener listener)
        {
            SetButton (whichButton, text, listener == null ? null : (EventHandler<DialogClickEventArgs>) ((s, e) => listener.OnClick (this, e.Which)));
        }

        public void SetButton (int whichButton, Java.Lang.ICharSequence text, IDialogInterfaceOnClickListener listener) => SetButton (whichButton, text?.ToString (), listener);

        /// <summary>
        /// The button (positive -1, negative -2, neutral -3), hidden until it is set; its click
        /// listener runs its handler and closes the dialog (a listener the code sets replaces it).
        /// </summary>
        public Button GetButton (int whichButton)
        {
            // In this stub the button exists before the dialog is shown, so this never gives null;
            // on Android GetButton gives null until the dialog has been created.
            if (!buttons.TryGetValue (whichButton, out var button)) {
                button = new Button (Context ?? Application.Context) { Visibility = ViewStates.Gone };
                button.SetOnClickListener (new ButtonHandler (() => {
                    if (handlers.TryGetValue (whichButton, out var handler))
                        handler?.Invoke (this, new DialogClickEventArgs (whichButton));
                    Dismiss ();
                }));
                buttons [whichButton] = button;
            }
            return button;
        }

        protected override void OnCreate (Bundle savedInstanceState)
        {
            base.OnCreate (savedInstanceState);
            messageView = new TextView (Context ?? Application.Context) { Text = Message };
            InstallAlertContent (messageView, View, ListView, GetButton ((int) DialogButtonType.Neutral), GetButton ((int) DialogButtonType.Negative), GetButton ((int) DialogButtonType.Positive));
        }

        /// <summary>An alert dialog's own click handling of its buttons.</summary>
        internal sealed class ButtonHandler : Java.Lang.Object, View.IOnClickListener
        {
            readonly Action click;

            public ButtonHandler (Action click)
            {
                this.click = click;
            }

            public void OnClick (View v) => click ();
        }

        internal void SetList (ListView list) => ListView = list;

        [Register ("android/app/AlertDialog$Builder", DoNotGenerateAcw = true)]
        public class Builder : Java.Lang.Object
        {
            readonly List<Action<AlertDialog>> steps = new List<Action<AlertDialog>> ();
            bool cancelable = true;
            IDialogInterfaceOnDismissListener dismissListener;
            IDialogInterfaceOnCancelListener cancelListener;
            IDialogInterfaceOnKeyListener keyListener;

            public Builder (Context context)
            {
                Context = context;
            }

            /// <summary>
            /// The theme is ignored in this stub; Android builds the dialog with it.
            /// </summary>
            public Builder (Context context, int themeResId)
                : this (context)
            {
            }

            protected Builder (IntPtr javaReference, JniHandleOwnership transfer)
                : base (javaReference, transfer)
            {
            }

            public Context Context { get; }

            Builder Step (Action<AlertDialog> step) { steps.Add (step); return this; }

            public Builder SetTitle (string title) => Step (d => d.SetTitle (title));
            public Builder SetTitle (int titleId) => Step (d => d.SetTitle (titleId));
            public Builder SetTitle (Java.Lang.ICharSequence title) => Step (d => d.SetTitle (title));
            public Builder SetMessage (string message) => Step (d => d.SetMessage (message));
            public Builder SetMessage (int messageId) => Step (d => d.SetMessage (Context.GetString (messageId)));
            public Builder SetMessage (Java.Lang.ICharSequence message) => Step (d => d.SetMessage (message));
            /// <summary>
            /// Ignored in this stub, as is the Drawable overload; Android shows the icon beside the
            /// title.
            /// </summary>
            public Builder SetIcon (int iconId) => this;
            public Builder SetIcon (Android.Graphics.Drawables.Drawable icon) => this;
            public Builder SetView (View view) => Step (d => d.SetView (view));
            public Builder SetView (int layoutResId) => Step (d => d.SetView (LayoutInflater.From (Context).Inflate (layoutResId, null)));
            /// <summary>
            /// Ignored in this stub; Android puts this view where the title would go.
            /// </summary>
            public Builder SetCustomTitle (View customTitleView) => this;
            public Builder SetCancelable (bool cancelable) { this.cancelable = cancelable; return this; }
            public Builder SetOnDismissListener (IDialogInterfaceOnDismissListener onDismissListener) { dismissListener = onDismissListener; return this; }
            public Builder SetOnCancelListener (IDialogInterfaceOnCancelListener onCancelListener) { cancelListener = onCancelListener; return this; }
            public Builder SetOnKeyListener (IDialogInterfaceOnKeyListener onKeyListener) { keyListener = onKeyListener; return this; }

            public Builder SetPositiveButton (string text, EventHandler<DialogClickEventArgs> handler) => Step (d => d.SetButton ((int) DialogButtonType.Positive, text, handler));
            public Builder SetPositiveButton (int textId, EventHandler<DialogClickEventArgs> handler) => Step (d => d.SetButton ((int) DialogButtonType.Positive, Context.GetString (textId), handler));
            public Builder SetPositiveButton (string text, IDialogInterfaceOnClickListener listener) => SetPositiveButton (text, Handler (listener));
            public Builder SetPositiveButton (int textId, IDialogInterfaceOnClickListener listener) => SetPositiveButton (textId, Handler (listener));
            public Builder SetNegativeButton (string text, EventHandler<DialogClickEventArgs> handler) => Step (d => d.SetButton ((int) DialogButtonType.Negative, text, handler));
            public Builder SetNegativeButton (int textId, EventHandler<DialogClickEventArgs> handler) => Step (d => d.SetButton ((int) DialogButtonType.Negative, Context.GetString (textId), handler));
            public Builder SetNegativeButton (string text, IDialogInterfaceOnClickListener listener) => SetNegativeButton (text, Handler (listener));
            public Builder SetNegativeButton (int textId, IDialogInterfaceOnClickListener listener) => SetNegativeButton (textId, Handler (listener));
            public Builder SetNeutralButton (string text, EventHandler<DialogClickEventArgs> handler) => Step (d => d.SetButton ((int) DialogButtonType.Neutral, text, handler));
            public Builder SetNeutralButton (int textId, EventHandler<DialogClickEventArgs> handler) => Step (d => d.SetButton ((int) DialogButtonType.Neutral, Context.GetString (textId), handler));

            public Builder SetItems (string[] items, EventHandler<DialogClickEventArgs> handler) => Step (d => d.SetList (ListOf (d, items, handler)));
            /// <summary>
            /// Returns the builder unchanged in this stub, so no list appears; Android loads the
            /// string array resource and lists its items.
            /// </summary>
            public Builder SetItems (int itemsId, EventHandler<DialogClickEventArgs> handler) => this;
            public Builder SetAdapter (IListAdapter adapter, EventHandler<DialogClickEventArgs> handler) => Step (d => d.SetList (ListOf (d, adapter, handler)));
            /// <summary>
            /// checkedItem is ignored in this stub, so no item is shown checked. As on Android, a
            /// click does not close the dialog.
            /// </summary>
            public Builder SetSingleChoiceItems (string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler) => Step (d => d.SetList (ListOf (d, items, handler, false)));
            public Builder SetSingleChoiceItems (IListAdapter adapter, int checkedItem, EventHandler<DialogClickEventArgs> handler) => Step (d => d.SetList (ListOf (d, adapter, handler, false)));
            public Builder SetMultiChoiceItems (string[] items, bool[] checkedItems, EventHandler<DialogMultiChoiceClickEventArgs> handler)
            {
                return Step (d => {
                    var list = ListOf (d, items, null, false);
                    list.ItemClick += (s, e) => {
                        if (checkedItems != null && e.Position < checkedItems.Length)
                            checkedItems [e.Position] = !checkedItems [e.Position];
                        handler?.Invoke (d, new DialogMultiChoiceClickEventArgs (e.Position, checkedItems != null && e.Position < checkedItems.Length && checkedItems [e.Position]));
                    };
                    d.SetList (list);
                });
            }

            static EventHandler<DialogClickEventArgs> Handler (IDialogInterfaceOnClickListener listener)
            {
                return listener == null ? null : (EventHandler<DialogClickEventArgs>) ((s, e) => listener.OnClick ((IDialogInterface) s, e.Which));
            }

            ListView ListOf (AlertDialog dialog, string[] items, EventHandler<DialogClickEventArgs> handler, bool dismiss = true)
            {
                return ListOf (dialog, new ArrayAdapter<string> (Context, 0, items ?? new string [0]), handler, dismiss);
            }

            ListView ListOf (AlertDialog dialog, IListAdapter adapter, EventHandler<DialogClickEventArgs> handler, bool dismiss = true)
            {
                var list = new ListView (Context) { Adapter = adapter };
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
                var dialog = new AlertDialog (Context);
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
