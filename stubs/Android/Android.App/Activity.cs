// Stands in for Mono.Android's Android.App.Activity and Result (one screen of the app). The host
// (AndroidHost) creates it from an intent and calls its lifecycle: OnCreate, OnStart, OnResume,
// OnPause, OnStop, OnDestroy. Views it looks up are plain views, made on first use and kept per id.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1,
    }

    [Register ("android/app/Activity", DoNotGenerateAcw = true)]
    public partial class Activity : Android.Views.ContextThemeWrapper
    {
        enum State { Initialized, Created, Started, Resumed, Paused, Stopped, Destroyed }

        State state;
        Intent intent;
        Activity caller;
        int requestCode = -1;
        Result resultCode = Result.Canceled;
        Intent resultData;
        readonly ViewLookup views;
        Window window;
        FragmentManager fragmentManager;

        public Activity ()
        {
            views = new ViewLookup (this);
        }

        protected Activity (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
            views = new ViewLookup (this);
        }

        // What the host hands over

        internal void Attach (Context baseContext, Intent intent, Activity caller, int requestCode)
        {
            AttachBaseContextFromHost (baseContext);
            this.intent = intent;
            this.caller = caller;
            this.requestCode = requestCode;
        }

        public virtual Intent Intent {
            get => intent;
            set => intent = value;
        }

        public Application Application => Application.Instance;
        public Activity Parent => null;
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed => state == State.Destroyed;
        /// <summary>
        /// Always false, because the stub never recreates an activity for a configuration change.
        /// </summary>
        public bool IsChangingConfigurations => false;
        /// <summary>
        /// Focus here follows the resumed state alone; in Android a resumed activity can lose
        /// window focus, for example to a dialog.
        /// </summary>
        public bool HasWindowFocus => state == State.Resumed;
        public virtual bool IsTaskRoot {
            get {
                var all = AndroidHost.Activities;
                return all.Count > 0 && all [0] == this;
            }
        }
        /// <summary>
        /// Fixed at 1 for every activity.
        /// </summary>
        public int TaskId => 1;
        public ComponentName ComponentName => new ComponentName (this, GetType ());
        public ComponentName CallingActivity => caller == null ? null : new ComponentName (caller, caller.GetType ());
        public string LocalClassName => GetType ().Name;
        public Java.Lang.ICharSequence TitleFormatted { get; set; }
        public string Title {
            get => TitleFormatted?.ToString ();
            set => TitleFormatted = value == null ? null : new Java.Lang.String (value);
        }
        public void SetTitle (int titleId) => Title = GetString (titleId);

        public virtual Window Window => window ??= new Window (this);
        public virtual IWindowManager WindowManager => (IWindowManager) GetSystemService (WindowService);
        public virtual LayoutInflater LayoutInflater => LayoutInflater.From (this);
        public virtual MenuInflater MenuInflater => new MenuInflater (this);
        /// <summary>
        /// Always null here, unlike Android, which returns the view that has focus.
        /// </summary>
        public virtual View CurrentFocus => null;
        public virtual FragmentManager FragmentManager => fragmentManager ??= new FragmentManager (this);
        public Android.Content.PM.ScreenOrientation RequestedOrientation { get; set; }
        public int VolumeControlStream { get; set; }

        // Lifecycle (called by the host)

        internal bool InLifecycleCall { get; private set; }

        internal void PerformCreate (Bundle savedInstanceState)
        {
            if (state != State.Initialized)
                return;
            state = State.Created;
            Call (() => OnCreate (savedInstanceState));
            Call (() => OnPostCreate (savedInstanceState));
        }

        internal void PerformStart ()
        {
            if (state != State.Created && state != State.Stopped)
                return;
            state = State.Started;
            Call (OnStart);
        }

        internal void PerformRestart ()
        {
            if (state != State.Stopped)
                return;
            Call (OnRestart);
        }

        internal void PerformResume ()
        {
            if (state != State.Started && state != State.Paused)
                return;
            state = State.Resumed;
            Call (OnResume);
            Call (OnPostResume);
        }

        internal void PerformPause ()
        {
            if (state != State.Resumed)
                return;
            state = State.Paused;
            Call (OnPause);
        }

        internal void PerformStop ()
        {
            if (state == State.Resumed)
                PerformPause ();
            if (state != State.Paused && state != State.Started)
                return;
            state = State.Stopped;
            Call (OnStop);
        }

        internal void PerformDestroy ()
        {
            // Destroying an activity that is still started or resumed runs only OnDestroy here,
            // whereas Android runs OnPause and OnStop before it.
            if (state == State.Destroyed || state == State.Initialized)
                return;
            state = State.Destroyed;
            Call (OnDestroy);
        }

        void Call (Action step)
        {
            bool outer = InLifecycleCall;
            InLifecycleCall = true;
            try {
                step ();
            } finally {
                InLifecycleCall = outer;
            }
        }

        internal void MarkFinishing () => IsFinishing = true;

        internal void DeliverResult ()
        {
            if (caller != null && requestCode >= 0 && !caller.IsDestroyed)
                caller.OnActivityResult (requestCode, resultCode, resultData);
        }

        /// <summary>The result of a request of this activity that a system app answers.</summary>
        internal void ReceiveResult (int requestCode, Result resultCode, Intent data)
        {
            if (!IsDestroyed)
                OnActivityResult (requestCode, resultCode, data);
        }

        protected virtual void OnCreate (Bundle savedInstanceState) { }
        protected virtual void OnPostCreate (Bundle savedInstanceState) { }
        protected virtual void OnStart () { }
        protected virtual void OnRestart () { }
        protected virtual void OnResume () { }
        protected virtual void OnPostResume () { }
        protected virtual void OnPause () { }
        protected virtual void OnStop () { }
        protected virtual void OnDestroy () { }
        protected virtual void OnNewIntent (Intent intent) { }
        protected virtual void OnSaveInstanceState (Bundle outState) { }
        protected virtual void OnRestoreInstanceState (Bundle savedInstanceState) { }
        protected virtual void OnActivityResult (int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        protected virtual void OnUserLeaveHint () { }
        protected virtual void OnTitleChanged (Java.Lang.ICharSequence title, Android.Graphics.Color color) { }
        public virtual void OnBackPressed () => Finish ();
        public virtual void OnRequestPermissionsResult (int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults) { }
        public virtual void OnConfigurationChanged (Android.Content.Res.Configuration newConfig) { }
        public virtual void OnLowMemory () { }
        public virtual void OnTrimMemory ([GeneratedEnum] TrimMemory level) { }
        public virtual void OnWindowFocusChanged (bool hasFocus) { }
        public virtual void OnAttachedToWindow () { }
        public virtual void OnUserInteraction () { }
        public virtual bool OnCreateOptionsMenu (IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu (IMenu menu) => true;
        public virtual bool OnOptionsItemSelected (IMenuItem item) => false;
        public virtual bool OnTouchEvent (MotionEvent e) => false;
        /// <summary>
        /// Touches go straight to OnTouchEvent here; Android first offers them to the window's
        /// views and calls OnUserInteraction on a press.
        /// </summary>
        public virtual bool DispatchTouchEvent (MotionEvent ev) => OnTouchEvent (ev);

        /// <summary>The back key's press starts tracking it, so that its release goes back.</summary>
        public virtual bool OnKeyDown ([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode != Keycode.Back)
                return false;
            e.StartTracking ();
            return true;
        }

        public virtual bool OnKeyUp ([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode != Keycode.Back || !e.IsTracking || e.IsCanceled)
                return false;
            OnBackPressed ();
            return true;
        }

        Keycode? trackedKey;

        /// <summary>
        /// A key the user presses, as a device hands it to the activity: the activity hears of the
        /// interaction, then its OnKeyDown or OnKeyUp runs; a release is tracked when its press was.
        /// </summary>
        public virtual bool DispatchKeyEvent (KeyEvent e)
        {
            OnUserInteraction ();
            if (e.Action == KeyEventActions.Down) {
                bool handled = OnKeyDown (e.KeyCode, e);
                trackedKey = e.IsTracking ? e.KeyCode : (Keycode?) null;
                return handled;
            }
            if (trackedKey == e.KeyCode)
                e.StartTracking ();
            trackedKey = null;
            return OnKeyUp (e.KeyCode, e);
        }
        public virtual void OnAttachFragment (Fragment fragment) { }

        // Finishing and results

        public virtual void Finish ()
        {
            IsFinishing = true;
            AndroidHost.RequestFinish (this);
        }

        public void FinishAffinity ()
        {
            foreach (var activity in AndroidHost.Activities)
                activity.MarkFinishing ();
            AndroidHost.RequestFinish (this);
        }

        public void FinishAndRemoveTask () => FinishAffinity ();

        /// <summary>
        /// Moves nothing and always reports success.
        /// </summary>
        public bool MoveTaskToBack (bool nonRoot) => true;

        /// <summary>Finishes the activity this one started with that request code.</summary>
        public void FinishActivity (int requestCode)
        {
            foreach (var activity in AndroidHost.Activities)
                if (activity.caller == this && activity.requestCode == requestCode)
                    activity.Finish ();
        }

        public void SetResult ([GeneratedEnum] Result resultCode)
        {
            this.resultCode = resultCode;
            resultData = null;
        }

        public void SetResult ([GeneratedEnum] Result resultCode, Intent data)
        {
            this.resultCode = resultCode;
            resultData = data;
        }

        public virtual void StartActivityForResult (Intent intent, int requestCode)
        {
            AndroidHost.StartActivity (this, intent, requestCode, null);
        }

        public virtual void StartActivityForResult (Intent intent, int requestCode, Bundle options)
        {
            AndroidHost.StartActivity (this, intent, requestCode, options);
        }

        public void StartActivityForResult (Type activityType, int requestCode)
        {
            StartActivityForResult (new Intent (this, activityType), requestCode);
        }

        public override void StartActivity (Intent intent) => AndroidHost.StartActivity (this, intent, -1, null);

        public override void StartActivity (Intent intent, Bundle options) => AndroidHost.StartActivity (this, intent, -1, options);

        /// <summary>The host grants every permission, so the answer comes at once.</summary>
        public void RequestPermissions (string[] permissions, int requestCode)
        {
            var results = new Android.Content.PM.Permission [permissions?.Length ?? 0];
            for (int i = 0; i < results.Length; i++)
                results [i] = Android.Content.PM.Permission.Granted;
            OnRequestPermissionsResult (requestCode, permissions ?? new string [0], results);
        }

        public bool ShouldShowRequestPermissionRationale (string permission) => false;

        // Views

        public virtual void SetContentView (int layoutResID)
        {
            SetContent (LayoutInflater.Inflate (layoutResID, null));
        }

        public virtual void SetContentView (View view)
        {
            SetContent (view);
        }

        public virtual void SetContentView (View view, ViewGroup.LayoutParams @params)
        {
            if (view != null)
                view.LayoutParameters = @params;
            SetContent (view);
        }

        /// <summary>The content goes into the activity's window (its decor view) and is where FindViewById looks.</summary>
        void SetContent (View view)
        {
            views.SetContent (view);
            var decor = (ViewGroup) Window.DecorView;
            decor.RemoveAllViews ();
            if (view != null)
                decor.AddView (view);
        }

        /// <summary>
        /// Registers the view for FindViewById only: unlike in Android, it is not added to the
        /// decor view and its layout parameters are ignored.
        /// </summary>
        public virtual void AddContentView (View view, ViewGroup.LayoutParams @params)
        {
            views.AddContent (view);
        }

        public virtual View FindViewById (int id) => views.Find<View> (id);

        public T FindViewById<T> (int id) where T : View => views.Find<T> (id);

        /// <summary>
        /// Always returns true and never throws, whereas Android throws when this is called after
        /// content has been added.
        /// </summary>
        public bool RequestWindowFeature ([GeneratedEnum] WindowFeatures featureId) => true;

        /// <summary>
        /// Always posts the action to run after the current message, while Android runs it at once
        /// when called on the UI thread.
        /// </summary>
        public void RunOnUiThread (Action action) => Android.OS.Looper.RunAfterMessage (() => action?.Invoke ());

        public void RunOnUiThread (Java.Lang.IRunnable action) => Android.OS.Looper.RunAfterMessage (() => action?.Run ());

        /// <summary>
        /// Does nothing, so the options menu is never rebuilt, unlike Android, which builds it
        /// again.
        /// </summary>
        public virtual void InvalidateOptionsMenu () { }

        public void OverridePendingTransition (int enterAnim, int exitAnim) { }

        /// <summary>
        /// This is a plain query; Android's ManagedQuery also ties the cursor to the activity's
        /// lifecycle.
        /// </summary>
        public Android.Database.ICursor ManagedQuery (Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            return ContentResolver.Query (uri, projection, selection, selectionArgs, sortOrder);
        }
    }

    [Flags]
    public enum TrimMemory
    {
        Complete = 80,
        Moderate = 60,
        Background = 40,
        UiHidden = 20,
        RunningCritical = 15,
        RunningLow = 10,
        RunningModerate = 5,
    }
}
