// Stands in for Mono.Android's Android.Widget controls: ProgressBar, SeekBar, AutoCompleteTextView,
// Spinner (AbsSpinner), SearchView, NumberPicker, TimePicker, DatePicker, VideoView, MediaController,
// ISectionIndexer, Toast and ToastLength. Plain: they keep their values and raise their change
// events when the code changes them; nothing is drawn.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    [Register ("android/widget/ProgressBar", DoNotGenerateAcw = true)]
    public class ProgressBar : View
    {
        int progress;

        public ProgressBar (Context context) : base (context) { }
        public ProgressBar (Context context, IAttributeSet attrs) : base (context, attrs) { }
        public ProgressBar (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }
        protected ProgressBar (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        /// <summary>
        /// Changing Max or Min does not bring Progress back into range, unlike Android's
        /// ProgressBar, which clamps the current progress to the new bounds.
        /// </summary>
        public virtual int Max { get; set; } = 100;
        public virtual int Min { get; set; }
        public virtual int Progress {
            get => progress;
            set {
                // The value is taken even while Indeterminate is true, whereas Android's
                // ProgressBar ignores progress changes in that mode.
                int clamped = Math.Max (Min, Math.Min (Max, value));
                if (clamped == progress)
                    return;
                progress = clamped;
                OnProgressRefresh (clamped);
            }
        }
        public int SecondaryProgress { get; set; }
        public bool Indeterminate { get; set; }
        public Drawable ProgressDrawable { get; set; }
        public Drawable IndeterminateDrawable { get; set; }
        public Android.Content.Res.ColorStateList ProgressTintList { get; set; }
        public Android.Content.Res.ColorStateList IndeterminateTintList { get; set; }
        public void SetProgress (int progress, bool animate) => Progress = progress;
        public void IncrementProgressBy (int diff) => Progress += diff;
        internal virtual void OnProgressRefresh (int progress) { }
    }

    [Register ("android/widget/SeekBar", DoNotGenerateAcw = true)]
    public class SeekBar : ProgressBar
    {
        IOnSeekBarChangeListener listener;

        public SeekBar (Context context) : base (context) { }
        public SeekBar (Context context, IAttributeSet attrs) : base (context, attrs) { }
        protected SeekBar (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        /// <summary>
        /// Only ProgressChanged is raised, always with FromUser false. Nothing here raises the
        /// tracking events or calls the listener's tracking methods, which Android does when the
        /// user drags the thumb.
        /// </summary>
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<StartTrackingTouchEventArgs> StartTrackingTouch;
        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;
        public Drawable Thumb { get; set; }
        public void SetOnSeekBarChangeListener (IOnSeekBarChangeListener l) => listener = l;

        internal override void OnProgressRefresh (int progress)
        {
            listener?.OnProgressChanged (this, progress, false);
            ProgressChanged?.Invoke (this, new ProgressChangedEventArgs (this, progress, false));
        }

        [Register ("android/widget/SeekBar$OnSeekBarChangeListener", "", "Android.Widget.SeekBar/IOnSeekBarChangeListenerInvoker")]
        public interface IOnSeekBarChangeListener : IJavaObject
        {
            void OnProgressChanged (SeekBar seekBar, int progress, bool fromUser);
            void OnStartTrackingTouch (SeekBar seekBar);
            void OnStopTrackingTouch (SeekBar seekBar);
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs (SeekBar seekBar, int progress, bool fromUser) { SeekBar = seekBar; Progress = progress; FromUser = fromUser; }
            public SeekBar SeekBar { get; }
            public int Progress { get; }
            public bool FromUser { get; }
        }

        public class StartTrackingTouchEventArgs : EventArgs
        {
            public StartTrackingTouchEventArgs (SeekBar seekBar) { SeekBar = seekBar; }
            public SeekBar SeekBar { get; }
        }

        public class StopTrackingTouchEventArgs : EventArgs
        {
            public StopTrackingTouchEventArgs (SeekBar seekBar) { SeekBar = seekBar; }
            public SeekBar SeekBar { get; }
        }
    }

    [Register ("android/widget/AutoCompleteTextView", DoNotGenerateAcw = true)]
    public class AutoCompleteTextView : EditText
    {
        int threshold = 2;

        public AutoCompleteTextView (Context context) : base (context) { }
        public AutoCompleteTextView (Context context, IAttributeSet attrs) : base (context, attrs) { }
        public AutoCompleteTextView (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }
        protected AutoCompleteTextView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        public IListAdapter Adapter { get; set; }
        public IValidator Validator { get; set; }
        public virtual int Threshold { get => threshold; set => threshold = value <= 0 ? 1 : value; }
        public bool IsPopupShowing { get; private set; }
        public int DropDownWidth { get; set; }
        public int DropDownHeight { get; set; }
        public Drawable DropDownBackground { get; private set; }
        public int DropDownVerticalOffset { get; set; }
        public int DropDownHorizontalOffset { get; set; }
        public int DropDownAnchor { get; set; }
        public int ListSelection { get; set; }
        public Java.Lang.ICharSequence CompletionHintFormatted { get; set; }
        public event EventHandler<AdapterView.ItemClickEventArgs> ItemClick;
        public event EventHandler<AdapterView.ItemSelectedEventArgs> ItemSelected;
        public event EventHandler DismissEvent;
        public AdapterView.IOnItemClickListener OnItemClickListener { get; set; }

        public virtual bool EnoughToFilter () => Length () >= threshold;
        public void ShowDropDown () => IsPopupShowing = true;

        bool blockCompletion;

        /// <summary>
        /// Text typed into the field (enough of it) goes to the adapter's filter, and the drop-down
        /// shows when the filtered adapter has rows, else it closes; as a device's filter runs on
        /// its own thread, its results reach the main thread after the input (the field's text
        /// bindings have run by then). Text put in by picking a row is not filtered.
        /// </summary>
        protected override void OnTextChanged (Java.Lang.ICharSequence text, int start, int lengthBefore, int lengthAfter)
        {
            base.OnTextChanged (text, start, lengthBefore, lengthAfter);
            if (blockCompletion)
                return;
            if (!EnoughToFilter ()) {
                DismissDropDown ();
                return;
            }
            if (!(Adapter is IFilterable filterable) || filterable.Filter == null)
                return;
            Action filter = () => {
                filterable.Filter.InvokeFilter (text);
                if (Adapter.Count > 0)
                    ShowDropDown ();
                else
                    DismissDropDown ();
            };
            if (!Android.OS.Looper.PostAfterMessage (filter))
                filter ();
        }

        public void DismissDropDown ()
        {
            if (!IsPopupShowing)
                return;
            IsPopupShowing = false;
            DismissEvent?.Invoke (this, EventArgs.Empty);
        }

        public void SetDropDownBackgroundResource (int id) => DropDownBackground = Resources.GetDrawable (id);
        public void SetDropDownBackgroundDrawable (Drawable d) => DropDownBackground = d;
        /// <summary>
        /// Empty text is checked too, whereas Android's AutoCompleteTextView validates only
        /// non-empty text.
        /// </summary>
        public void PerformValidation () { if (Validator != null && !Validator.IsValid (TextFormatted)) TextFormatted = Validator.FixTextFormatted (TextFormatted); }
        /// <summary>
        /// This only closes the drop-down, whereas Android's PerformCompletion also puts the
        /// selected row's text into the field when a row is selected.
        /// </summary>
        public void PerformCompletion () => DismissDropDown ();

        /// <summary>
        /// What happens when the user picks the item at that position from the drop-down: the
        /// field gets the item's text as the adapter's filter gives it (else the item's own), then
        /// the item click runs.
        /// </summary>
        public void OnItemPicked (int position)
        {
            var item = Adapter?.GetItem (position);
            if (item != null) {
                blockCompletion = true;
                Text = ((Adapter as IFilterable)?.Filter?.ConvertResultToStringFormatted (item) ?? new Java.Lang.String (item.ToString ())).ToString ();
                blockCompletion = false;
            }
            // The listener and the event get null for the parent and the row view, where Android
            // passes the drop-down list and the picked row.
            OnItemClickListener?.OnItemClick (null, null, position, Adapter?.GetItemId (position) ?? position);
            ItemClick?.Invoke (this, new AdapterView.ItemClickEventArgs (null, null, position, Adapter?.GetItemId (position) ?? position));
            DismissDropDown ();
        }

        [Register ("android/widget/AutoCompleteTextView$Validator", "", "Android.Widget.AutoCompleteTextView/IValidatorInvoker")]
        public interface IValidator : IJavaObject
        {
            Java.Lang.ICharSequence FixTextFormatted (Java.Lang.ICharSequence invalidText);
            bool IsValid (Java.Lang.ICharSequence text);
        }
    }

    [Register ("android/widget/AbsSpinner", DoNotGenerateAcw = true)]
    public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        ISpinnerAdapter adapter;

        protected AbsSpinner (Context context) : base (context) { }
        protected AbsSpinner (Context context, IAttributeSet attrs) : base (context, attrs) { }
        protected AbsSpinner (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        /// <summary>
        /// Always null here, whereas Android's AbsSpinner returns the view showing the selected
        /// item.
        /// </summary>
        public override View SelectedView => null;
        public override void SetSelection (int position) => SelectItem (position);

        public override ISpinnerAdapter Adapter {
            get => adapter;
            set {
                adapter = value;
                // An earlier selection is kept, and a null or empty adapter leaves it alone.
                // Android's AbsSpinner instead resets the selection on every adapter change: to
                // the first item, or to none when the adapter is null or empty.
                if (value != null && value.Count > 0 && SelectedItemPosition < 0)
                    SelectItem (0);
            }
        }
    }

    [Register ("android/widget/Spinner", DoNotGenerateAcw = true)]
    public class Spinner : AbsSpinner
    {
        public Spinner (Context context) : base (context) { }
        public Spinner (Context context, IAttributeSet attrs) : base (context, attrs) { }
        protected Spinner (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        public string Prompt { get; set; }
        public int DropDownWidth { get; set; }
        public void SetSelection (int position, bool animate) => SetSelection (position);
    }

    [Register ("android/widget/SearchView", DoNotGenerateAcw = true)]
    public class SearchView : LinearLayout
    {
        public SearchView (Context context) : base (context) { }
        public SearchView (Context context, IAttributeSet attrs) : base (context, attrs) { }
        protected SearchView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;
        public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;
        public event EventHandler<CloseEventArgs> Close;

        public string Query { get; private set; } = "";
        public Java.Lang.ICharSequence QueryHintFormatted { get; set; }
        public string QueryHint { get => QueryHintFormatted?.ToString (); set => QueryHintFormatted = value == null ? null : new Java.Lang.String (value); }
        public bool Iconified { get; set; } = true;
        public bool IconifiedByDefault { get; set; } = true;
        public bool SubmitButtonEnabled { get; set; }
        public int MaxWidth { get; set; }
        public void SetIconifiedByDefault (bool iconified) => IconifiedByDefault = iconified;

        public void SetQuery (string query, bool submit)
        {
            Query = query ?? "";
            var change = new QueryTextChangeEventArgs (false, Query);
            QueryTextChange?.Invoke (this, change);
            // Submit is raised even for an empty query, whereas Android's SetQuery submits only
            // when the query has non-blank text.
            if (submit)
                QueryTextSubmit?.Invoke (this, new QueryTextSubmitEventArgs (false, Query));
        }

        public class QueryTextChangeEventArgs : EventArgs
        {
            public QueryTextChangeEventArgs (bool handled, string newText) { Handled = handled; NewText = newText; }
            public bool Handled { get; set; }
            public string NewText { get; }
        }

        public class QueryTextSubmitEventArgs : EventArgs
        {
            public QueryTextSubmitEventArgs (bool handled, string query) { Handled = handled; Query = query; }
            public bool Handled { get; set; }
            public string Query { get; }
        }

        public class CloseEventArgs : EventArgs
        {
            public CloseEventArgs (bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }
    }

    [Register ("android/widget/NumberPicker", DoNotGenerateAcw = true)]
    public class NumberPicker : LinearLayout
    {
        int value;
        IOnValueChangeListener listener;

        public NumberPicker (Context context) : base (context) { }
        public NumberPicker (Context context, IAttributeSet attrs) : base (context, attrs) { }
        protected NumberPicker (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        public event EventHandler<ValueChangeEventArgs> ValueChanged;
        public int MinValue { get; set; }
        public int MaxValue { get; set; }
        public bool WrapSelectorWheel { get; set; } = true;
        public string[] GetDisplayedValues () => displayedValues;
        public void SetDisplayedValues (string[] displayedValues) => this.displayedValues = displayedValues;
        string[] displayedValues;
        public void SetOnValueChangedListener (IOnValueChangeListener onValueChangedListener) => listener = onValueChangedListener;

        public int Value {
            get => value;
            set {
                // The value is always clamped, even with WrapSelectorWheel on, where Android wraps
                // it around the range.
                int clamped = Math.Max (MinValue, Math.Min (MaxValue, value));
                if (clamped == this.value)
                    return;
                int old = this.value;
                this.value = clamped;
                // Setting Value here notifies the listener and ValueChanged, whereas Android's
                // NumberPicker notifies only for changes the user makes.
                listener?.OnValueChange (this, old, clamped);
                ValueChanged?.Invoke (this, new ValueChangeEventArgs (this, old, clamped));
            }
        }

        [Register ("android/widget/NumberPicker$OnValueChangeListener", "", "Android.Widget.NumberPicker/IOnValueChangeListenerInvoker")]
        public interface IOnValueChangeListener : IJavaObject
        {
            void OnValueChange (NumberPicker picker, int oldVal, int newVal);
        }

        public class ValueChangeEventArgs : EventArgs
        {
            public ValueChangeEventArgs (NumberPicker picker, int oldVal, int newVal) { Picker = picker; OldVal = oldVal; NewVal = newVal; }
            public NumberPicker Picker { get; }
            public int OldVal { get; }
            public int NewVal { get; }
        }
    }

    [Register ("android/widget/TimePicker", DoNotGenerateAcw = true)]
    public class TimePicker : FrameLayout
    {
        int hour, minute;
        IOnTimeChangedListener listener;

        public void SetOnTimeChangedListener (IOnTimeChangedListener onTimeChangedListener) => listener = onTimeChangedListener;

        void Changed ()
        {
            listener?.OnTimeChanged (this, hour, minute);
            TimeChanged?.Invoke (this, new TimeChangedEventArgs (this, hour, minute));
        }

        [Register ("android/widget/TimePicker$OnTimeChangedListener", "", "Android.Widget.TimePicker/IOnTimeChangedListenerInvoker")]
        public interface IOnTimeChangedListener : IJavaObject
        {
            void OnTimeChanged (TimePicker view, int hourOfDay, int minute);
        }

        public TimePicker (Context context) : base (context) { var now = DateTime.Now; hour = now.Hour; minute = now.Minute; }
        public TimePicker (Context context, IAttributeSet attrs) : this (context) { }
        protected TimePicker (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        public event EventHandler<TimeChangedEventArgs> TimeChanged;
        public bool Is24HourView { get; private set; }
        /// <summary>
        /// Null sets false here, whereas Android's TimePicker ignores a null argument and keeps its
        /// mode.
        /// </summary>
        public void SetIs24HourView (Java.Lang.Boolean is24HourView) => Is24HourView = is24HourView != null && is24HourView.BooleanValue ();
        public Java.Lang.Integer CurrentHour { get => new Java.Lang.Integer (hour); set => Hour = value.IntValue (); }
        public Java.Lang.Integer CurrentMinute { get => new Java.Lang.Integer (minute); set => Minute = value.IntValue (); }
        public int Hour { get => hour; set { hour = value; Changed (); } }
        public int Minute { get => minute; set { minute = value; Changed (); } }

        public class TimeChangedEventArgs : EventArgs
        {
            public TimeChangedEventArgs (TimePicker view, int hourOfDay, int minute) { View = view; HourOfDay = hourOfDay; Minute = minute; }
            public TimePicker View { get; }
            public int HourOfDay { get; }
            public int Minute { get; }
        }
    }

    [Register ("android/widget/DatePicker", DoNotGenerateAcw = true)]
    public class DatePicker : FrameLayout
    {
        IOnDateChangedListener listener;

        public DatePicker (Context context) : base (context) { var now = DateTime.Now; Year = now.Year; Month = now.Month - 1; DayOfMonth = now.Day; }
        public DatePicker (Context context, IAttributeSet attrs) : this (context) { }
        protected DatePicker (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        public int Year { get; private set; }
        /// <summary>0 for January.</summary>
        public int Month { get; private set; }
        public int DayOfMonth { get; private set; }
        public long MinDate { get; set; }
        public long MaxDate { get; set; }
        public bool CalendarViewShown { get; set; }
        public bool SpinnersShown { get; set; } = true;

        public void Init (int year, int monthOfYear, int dayOfMonth, IOnDateChangedListener onDateChangedListener)
        {
            Year = year;
            Month = monthOfYear;
            DayOfMonth = dayOfMonth;
            listener = onDateChangedListener;
        }

        /// <summary>
        /// The listener is called even when the date is unchanged, and MinDate and MaxDate are not
        /// applied. Android's DatePicker skips unchanged dates and clamps to that range.
        /// </summary>
        public void UpdateDate (int year, int month, int dayOfMonth)
        {
            Year = year;
            Month = month;
            DayOfMonth = dayOfMonth;
            listener?.OnDateChanged (this, year, month, dayOfMonth);
        }

        [Register ("android/widget/DatePicker$OnDateChangedListener", "", "Android.Widget.DatePicker/IOnDateChangedListenerInvoker")]
        public interface IOnDateChangedListener : IJavaObject
        {
            void OnDateChanged (DatePicker view, int year, int monthOfYear, int dayOfMonth);
        }
    }

    [Register ("android/widget/VideoView", DoNotGenerateAcw = true)]
    public class VideoView : Android.Views.SurfaceView
    {
        public VideoView (Context context) : base (context) { }
        public VideoView (Context context, IAttributeSet attrs) : base (context, attrs) { }
        protected VideoView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        /// <summary>
        /// Prepared and Completion are never raised and Duration is always -1, since nothing is
        /// loaded, while Android reports the real duration once the video is prepared.
        /// </summary>
        public event EventHandler Prepared;
        public event EventHandler Completion;
        public bool IsPlaying { get; private set; }
        public int Duration => -1;
        public int CurrentPosition { get; private set; }
        public Android.Net.Uri VideoUri { get; private set; }
        public void SetVideoURI (Android.Net.Uri uri) => VideoUri = uri;
        public void SetVideoPath (string path) => VideoUri = Android.Net.Uri.Parse (path);
        public void SetMediaController (MediaController controller) { }
        public void Start () => IsPlaying = true;
        public void Pause () => IsPlaying = false;
        public void StopPlayback () { IsPlaying = false; CurrentPosition = 0; }
        public void SeekTo (int msec) => CurrentPosition = msec;
        public void Resume () { }
    }

    [Register ("android/widget/MediaController", DoNotGenerateAcw = true)]
    public class MediaController : FrameLayout
    {
        public MediaController (Context context) : base (context) { }
        public MediaController (Context context, IAttributeSet attrs) : base (context, attrs) { }
        protected MediaController (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        public bool IsShowing { get; private set; }
        public void SetAnchorView (View view) { }
        public void SetMediaPlayer (Java.Lang.Object player) { }
        public void Show () => IsShowing = true;
        /// <summary>
        /// The timeout is ignored and the controller stays shown until Hide, whereas Android hides
        /// it after the timeout unless that is 0.
        /// </summary>
        public void Show (int timeout) => IsShowing = true;
        public void Hide () => IsShowing = false;
    }

    [Register ("android/widget/SectionIndexer", "", "Android.Widget.ISectionIndexerInvoker")]
    public interface ISectionIndexer : IJavaObject
    {
        int GetPositionForSection (int sectionIndex);
        int GetSectionForPosition (int position);
        Java.Lang.Object[] GetSections ();
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    [Register ("android/widget/Toast", DoNotGenerateAcw = true)]
    public class Toast : Java.Lang.Object
    {
        static readonly List<Toast> shown = new List<Toast> ();

        public Toast (Context context)
        {
            Context = context;
        }

        protected Toast (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        public Context Context { get; }
        public ToastLength Duration { get; set; }
        public View View { get; set; }
        public string Text { get; private set; }
        public GravityFlags Gravity { get; private set; }
        public int XOffset { get; private set; }
        public int YOffset { get; private set; }

        public void SetText (string s) => Text = s;
        public void SetText (int resId) => Text = Context.GetString (resId);
        public void SetGravity (GravityFlags gravity, int xOffset, int yOffset) { Gravity = gravity; XOffset = xOffset; YOffset = yOffset; }

        /// <summary>Writes the toast's text (a custom view's first text) to the log (the host has no screen).</summary>
        public virtual void Show ()
        {
            // A shown toast stays in this list until Cancel, whereas Android takes a toast off the
            // screen once its duration ends.
            lock (shown)
                shown.Add (this);
            string text = Text ?? TextOf (View);
            Android.Util.Log.Info ("Toast", text ?? "(custom view)");
        }

        /// <summary>The first text a custom view shows (its own, else its children's in order).</summary>
        static string TextOf (View view)
        {
            if (view is TextView textView && !string.IsNullOrEmpty (textView.Text))
                return textView.Text;
            for (int i = 0; view is ViewGroup group && i < group.ChildCount; i++)
                if (TextOf (group.GetChildAt (i)) is string text)
                    return text;
            return null;
        }

        public virtual void Cancel ()
        {
            lock (shown)
                shown.Remove (this);
        }

        public static Toast MakeText (Context context, string text, ToastLength duration)
        {
            var toast = new Toast (context) { Duration = duration };
            toast.SetText (text);
            return toast;
        }

        public static Toast MakeText (Context context, Java.Lang.ICharSequence text, ToastLength duration) => MakeText (context, text?.ToString (), duration);

        public static Toast MakeText (Context context, int resId, ToastLength duration) => MakeText (context, context.GetString (resId), duration);
    }
}
