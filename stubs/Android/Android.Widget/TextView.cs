// Stands in for Mono.Android's Android.Widget.TextView and TextView.BufferType (a view showing text).
// Plain: the text is kept in an editable buffer; setting it raises the text-changed events and
// watchers; an editor action raised by the code goes to the listeners.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    [Register ("android/widget/TextView", DoNotGenerateAcw = true)]
    public class TextView : View
    {
        readonly SpannableStringBuilder buffer = new SpannableStringBuilder ();
        readonly List<ITextWatcher> watchers = new List<ITextWatcher> ();
        IOnEditorActionListener editorActionListener;

        public TextView (Context context) : base (context) { }
        public TextView (Context context, IAttributeSet attrs) : base (context, attrs) { ReadAttributes (attrs as LayoutAttributeSet); }
        public TextView (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { ReadAttributes (attrs as LayoutAttributeSet); }
        public TextView (Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base (context, attrs, defStyleAttr, defStyleRes) { ReadAttributes (attrs as LayoutAttributeSet); }
        protected TextView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        /// <summary>A layout file's text, hint and keyboard action, read as a device's TextView constructor reads them.</summary>
        void ReadAttributes (LayoutAttributeSet attrs)
        {
            if (attrs?.Android ("text") is string text)
                buffer.SetQuietly (text);
            if (attrs?.Android ("hint") is string hint)
                Hint = hint;
            foreach (var option in (attrs?.Android ("imeOptions") ?? "").Split ('|'))
                if (option.StartsWith ("action", StringComparison.Ordinal) && Enum.TryParse (option.Substring (6), out ImeAction action))
                    ImeOptions = action;
        }

        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;

        // Text

        public virtual Java.Lang.ICharSequence TextFormatted {
            // A fresh copy of the text without spans; Android returns the text view's own
            // character sequence.
            get => new Java.Lang.String (buffer.ToString ());
            set => SetText (value?.ToString ());
        }

        public string Text {
            get => buffer.ToString ();
            set => SetText (value);
        }

        public IEditable EditableText => buffer;

        public void SetText (string text)
        {
            text ??= string.Empty;
            string old = buffer.ToString ();
            foreach (var filter in buffer.GetFilters ()) {
                var filtered = filter.FilterFormatted (new Java.Lang.String (text), 0, text.Length, new SpannableStringBuilder (old), 0, old.Length);
                if (filtered != null)
                    text = filtered.ToString ();
            }
            var before = new Java.Lang.String (old);
            foreach (var w in watchers.ToArray ())
                w.BeforeTextChanged (before, 0, old.Length, text.Length);
            BeforeTextChanged?.Invoke (this, new TextChangedEventArgs (old, 0, old.Length, text.Length));
            buffer.SetQuietly (text);
            // Here the cursor goes to the end of the new text; on Android an edit text's cursor
            // goes back to the start after SetText.
            SelectionStart = SelectionEnd = text.Length;
            var now = new Java.Lang.String (text);
            foreach (var w in watchers.ToArray ())
                w.OnTextChanged (now, 0, old.Length, text.Length);
            TextChanged?.Invoke (this, new TextChangedEventArgs (text, 0, old.Length, text.Length));
            OnTextChanged (now, 0, old.Length, text.Length);
            foreach (var w in watchers.ToArray ())
                w.AfterTextChanged (buffer);
            AfterTextChanged?.Invoke (this, new AfterTextChangedEventArgs (buffer));
        }

        public void SetText (int resid) => SetText (Resources.GetString (resid));
        /// <summary>
        /// The buffer type is ignored, and the text always goes into the editable buffer as a plain
        /// string, so any spans are lost.
        /// </summary>
        public void SetText (Java.Lang.ICharSequence text, BufferType type) => SetText (text?.ToString ());
        public void SetText (string text, BufferType type) => SetText (text);
        public void SetText (char[] text, int start, int len) => SetText (new string (text, start, len));
        /// <summary>
        /// Here an append replaces the whole text, so watchers and filters see a change starting at
        /// 0 over the old length; Android inserts at the end, reporting the old length as start and
        /// a before count of 0.
        /// </summary>
        public void Append (string text) => SetText (Text + text);
        public void Append (Java.Lang.ICharSequence text) => Append (text?.ToString ());

        protected virtual void OnTextChanged (Java.Lang.ICharSequence text, int start, int lengthBefore, int lengthAfter) { }

        public void AddTextChangedListener (ITextWatcher watcher) { if (watcher != null) watchers.Add (watcher); }
        public void RemoveTextChangedListener (ITextWatcher watcher) => watchers.Remove (watcher);

        public Java.Lang.ICharSequence HintFormatted { get; set; }
        public string Hint {
            get => HintFormatted?.ToString ();
            set => HintFormatted = value == null ? null : new Java.Lang.String (value);
        }
        public void SetHint (int resid) => Hint = Resources.GetString (resid);

        public Java.Lang.ICharSequence ErrorFormatted { get; private set; }
        public string Error {
            get => ErrorFormatted?.ToString ();
            set => ErrorFormatted = value == null ? null : new Java.Lang.String (value);
        }
        /// <summary>
        /// The icon is dropped; Android shows it in the error popup next to the field.
        /// </summary>
        public void SetError (string error, Drawable icon) => Error = error;
        public void SetError (Java.Lang.ICharSequence error, Drawable icon) => ErrorFormatted = error;

        public int SelectionStart { get; internal set; }
        public int SelectionEnd { get; internal set; }
        public bool HasSelection => SelectionStart != SelectionEnd;
        public int Length () => buffer.Length ();

        // Appearance

        public Android.Content.Res.ColorStateList TextColors { get; private set; } = Android.Content.Res.ColorStateList.ValueOf (Color.Black);
        public int CurrentTextColor => TextColors.DefaultColor;
        public Android.Content.Res.ColorStateList HintTextColors { get; private set; }
        public void SetTextColor (Color color) => TextColors = Android.Content.Res.ColorStateList.ValueOf (color);
        public void SetTextColor (Android.Content.Res.ColorStateList colors) => TextColors = colors;
        public void SetHintTextColor (Color color) => HintTextColors = Android.Content.Res.ColorStateList.ValueOf (color);
        public void SetHintTextColor (Android.Content.Res.ColorStateList colors) => HintTextColors = colors;
        public void SetLinkTextColor (Color color) { }
        /// <summary>
        /// This setter stores the number as pixels; Android's TextSize setter takes scaled pixels
        /// and converts them.
        /// </summary>
        public float TextSize { get; set; } = 14f;
        public void SetTextSize (ComplexUnitType unit, float size) => TextSize = TypedValue.ApplyDimension (unit, size, Resources.DisplayMetrics);
        public float TextScaleX { get; set; } = 1f;
        public Typeface Typeface { get; set; } = Typeface.Default;
        public void SetTypeface (Typeface tf) => Typeface = tf;
        public void SetTypeface (Typeface tf, TypefaceStyle style) => Typeface = Typeface.Create (tf, style);
        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;
        public PaintFlags PaintFlags { get; set; }
        /// <summary>
        /// Not kept in step with TextSize or Typeface here, unlike Android, where the paint used
        /// for drawing takes both.
        /// </summary>
        public TextPaint Paint { get; } = new TextPaint ();
        public int MaxLines { get; set; } = int.MaxValue;
        public int MinLines { get; set; }
        /// <summary>
        /// Counts only newline breaks; Android counts laid-out lines, wrapped ones included, and
        /// gives 0 before layout.
        /// </summary>
        public int LineCount => Text.Split ('\n').Length;
        /// <summary>
        /// An estimate of 1.2 times the text size that ignores the line spacing; Android takes it
        /// from the font metrics and the spacing.
        /// </summary>
        public int LineHeight => (int) (TextSize * 1.2f);

        /// <summary>As a device measures its text: a line height a line, about half the text size a character.</summary>
        protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
        {
            int longest = 0;
            foreach (var line in Text.Split ('\n'))
                longest = Math.Max (longest, line.Length);
            int width = PaddingLeft + PaddingRight + (int) (longest * TextSize * 0.55f);
            int height = PaddingTop + PaddingBottom + Math.Min (MaxLines, LineCount) * LineHeight;
            SetMeasuredDimension (ResolveSize (Math.Max (width, SuggestedMinimumWidth), widthMeasureSpec), ResolveSize (Math.Max (height, SuggestedMinimumHeight), heightMeasureSpec));
        }
        public TextUtils.TruncateAt Ellipsize { get; set; }
        public bool AllCaps { get; private set; }
        public bool LinksClickable { get; set; } = true;
        public Android.Text.Util.MatchOptions AutoLinkMask { get; set; }
        public bool TextIsSelectable { get; private set; }
        public int CompoundDrawablePadding { get; set; }
        public Drawable[] GetCompoundDrawables () => compoundDrawables;
        Drawable[] compoundDrawables = new Drawable [4];
        public int MaxWidth { get; set; }
        public int MaxEms { get; set; }
        public int MinEms { get; set; }
        public int Ems { get; set; }
        public float LineSpacingExtra { get; private set; }
        public float LineSpacingMultiplier { get; private set; } = 1f;
        public Android.Text.Method.IMovementMethod MovementMethod { get; set; }
        public Android.Text.Method.IKeyListener KeyListener { get; set; }
        public Android.Text.Method.ITransformationMethod TransformationMethod { get; set; }

        public void SetMaxLines (int maxLines) => MaxLines = maxLines;
        public void SetWidth (int pixels) { MinimumWidth = pixels; MaxWidth = pixels; }
        public void SetHeight (int pixels) => MinimumHeight = pixels;
        public void SetHighlightColor (Color color) { }
        public void SetCursorVisible (bool visible) => IsCursorVisible = visible;
        public bool IsCursorVisible { get; private set; } = true;
        public bool IsInputMethodTarget => IsFocused;
        protected virtual void OnSelectionChanged (int selStart, int selEnd) { }
        public void SetMinLines (int minLines) => MinLines = minLines;
        public void SetLines (int lines) { MaxLines = lines; MinLines = lines; }
        public void SetSingleLine () => SetSingleLine (true);
        /// <summary>
        /// Only the line limit changes here; Android also makes the view scroll horizontally and
        /// shows newlines as spaces.
        /// </summary>
        public void SetSingleLine (bool singleLine) => MaxLines = singleLine ? 1 : int.MaxValue;
        public void SetMaxEms (int maxEms) => MaxEms = maxEms;
        public void SetAllCaps (bool allCaps) => AllCaps = allCaps;
        public void SetTextIsSelectable (bool selectable) => TextIsSelectable = selectable;
        public void SetHorizontallyScrolling (bool whether) { }
        public void SetLineSpacing (float add, float mult) { LineSpacingExtra = add; LineSpacingMultiplier = mult; }
        /// <summary>
        /// Does nothing here; Android applies the style's text color, size and typeface.
        /// </summary>
        public void SetTextAppearance (int resId) { }
        public void SetTextAppearance (Context context, int resId) { }
        /// <summary>
        /// Ignored here; Android draws a shadow behind the text.
        /// </summary>
        public void SetShadowLayer (float radius, float dx, float dy, Color color) { }
        public void SetCompoundDrawables (Drawable left, Drawable top, Drawable right, Drawable bottom) => compoundDrawables = new [] { left, top, right, bottom };
        /// <summary>
        /// No bounds are set on the drawables here, unlike Android, which sets each to its
        /// intrinsic size.
        /// </summary>
        public void SetCompoundDrawablesWithIntrinsicBounds (Drawable left, Drawable top, Drawable right, Drawable bottom) => SetCompoundDrawables (left, top, right, bottom);
        public void SetCompoundDrawablesWithIntrinsicBounds (int left, int top, int right, int bottom) =>
            SetCompoundDrawables (DrawableOf (left), DrawableOf (top), DrawableOf (right), DrawableOf (bottom));
        /// <summary>
        /// Start always goes to the left and end to the right here; Android swaps them in
        /// right-to-left layouts.
        /// </summary>
        public void SetCompoundDrawablesRelativeWithIntrinsicBounds (Drawable start, Drawable top, Drawable end, Drawable bottom) => SetCompoundDrawables (start, top, end, bottom);
        public void SetCompoundDrawablesRelativeWithIntrinsicBounds (int start, int top, int end, int bottom) => SetCompoundDrawablesWithIntrinsicBounds (start, top, end, bottom);
        Drawable DrawableOf (int id) => id == 0 ? null : Resources.GetDrawable (id);

        public IInputFilter[] GetFilters () => buffer.GetFilters ();
        public void SetFilters (IInputFilter[] filters) => buffer.SetFilters (filters);

        // Input

        public InputTypes InputType { get; set; } = InputTypes.ClassText;
        public void SetRawInputType (InputTypes type) => InputType = type;
        public ImeAction ImeOptions { get; set; }
        public string ImeActionLabel { get; private set; }
        /// <summary>
        /// The action id is dropped; Android keeps it as ImeActionId.
        /// </summary>
        public void SetImeActionLabel (Java.Lang.ICharSequence label, int actionId) => ImeActionLabel = label?.ToString ();
        public void SetOnEditorActionListener (IOnEditorActionListener l) => editorActionListener = l;
        public bool IsSuggestionsEnabled => (InputType & InputTypes.TextFlagNoSuggestions) == 0;

        /// <summary>What the input method does when the user presses its action key.</summary>
        public virtual void OnEditorAction (ImeAction actionCode)
        {
            // When the listener declines, this stub only raises EditorAction with Handled true;
            // Android also moves focus on Next and hides the keyboard on Done.
            if (editorActionListener != null && editorActionListener.OnEditorAction (this, actionCode, null))
                return;
            EditorAction?.Invoke (this, new EditorActionEventArgs (true, actionCode, null));
        }

        [Register ("android/widget/TextView$OnEditorActionListener", "", "Android.Widget.TextView/IOnEditorActionListenerInvoker")]
        public interface IOnEditorActionListener : IJavaObject
        {
            bool OnEditorAction (TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e);
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs (bool handled, ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }
            public bool Handled { get; set; }
            public ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }

        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2,
        }
    }

    [Register ("android/widget/EditText", DoNotGenerateAcw = true)]
    public class EditText : TextView
    {
        public EditText (Context context) : base (context) { Init (); }
        public EditText (Context context, IAttributeSet attrs) : base (context, attrs) { Init (); }
        public EditText (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { Init (); }
        protected EditText (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { Init (); }

        void Init ()
        {
            Focusable = true;
            FocusableInTouchMode = true;
            Clickable = true;
        }

        public void SetSelection (int index) => SetSelection (index, index);

        public void SetSelection (int start, int stop)
        {
            if (start < 0 || stop > Length () || start > stop)
                throw new Java.Lang.IndexOutOfBoundsException ("setSpan (" + start + " ... " + stop + ") ends beyond length " + Length ());
            SelectionStart = start;
            SelectionEnd = stop;
            OnSelectionChanged (start, stop);
        }

        public void SelectAll () => SetSelection (0, Length ());
        public void ExtendSelection (int index) => SelectionEnd = index;
    }

    [Register ("android/widget/Button", DoNotGenerateAcw = true)]
    public class Button : TextView
    {
        public Button (Context context) : base (context) { Clickable = true; Focusable = true; }
        public Button (Context context, IAttributeSet attrs) : base (context, attrs) { Clickable = true; Focusable = true; }
        public Button (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { Clickable = true; Focusable = true; }
        protected Button (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
    }

    [Register ("android/widget/Checkable", "", "Android.Widget.ICheckableInvoker")]
    public interface ICheckable : IJavaObject
    {
        bool Checked { get; set; }
        void Toggle ();
    }

    [Register ("android/widget/CompoundButton", DoNotGenerateAcw = true)]
    public abstract class CompoundButton : Button, ICheckable
    {
        bool isChecked;
        IOnCheckedChangeListener listener;

        protected CompoundButton (Context context) : base (context) { }
        protected CompoundButton (Context context, IAttributeSet attrs) : base (context, attrs) { isChecked = (attrs as LayoutAttributeSet)?.Android ("checked") == "true"; }
        protected CompoundButton (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { isChecked = (attrs as LayoutAttributeSet)?.Android ("checked") == "true"; }
        protected CompoundButton (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual bool Checked {
            get => isChecked;
            set {
                if (isChecked == value)
                    return;
                isChecked = value;
                listener?.OnCheckedChanged (this, value);
                CheckedChange?.Invoke (this, new CheckedChangeEventArgs (value));
            }
        }

        public Drawable ButtonDrawable { get; private set; }
        public Android.Content.Res.ColorStateList ButtonTintList { get; set; }
        public void SetButtonDrawable (Drawable drawable) => ButtonDrawable = drawable;
        public void SetButtonDrawable (int resId) => ButtonDrawable = resId == 0 ? null : Resources.GetDrawable (resId);
        public virtual void Toggle () => Checked = !Checked;
        public void SetOnCheckedChangeListener (IOnCheckedChangeListener listener) => this.listener = listener;

        public override bool PerformClick ()
        {
            Toggle ();
            // Always true here; Android returns whether the base click was handled.
            return base.PerformClick () || true;
        }

        [Register ("android/widget/CompoundButton$OnCheckedChangeListener", "", "Android.Widget.CompoundButton/IOnCheckedChangeListenerInvoker")]
        public interface IOnCheckedChangeListener : IJavaObject
        {
            void OnCheckedChanged (CompoundButton buttonView, bool isChecked);
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs (bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    [Register ("android/widget/CheckBox", DoNotGenerateAcw = true)]
    public class CheckBox : CompoundButton
    {
        public CheckBox (Context context) : base (context) { }
        public CheckBox (Context context, IAttributeSet attrs) : base (context, attrs) { }
        public CheckBox (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }
        protected CheckBox (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
    }

    [Register ("android/widget/RadioButton", DoNotGenerateAcw = true)]
    public class RadioButton : CompoundButton
    {
        public RadioButton (Context context) : base (context) { }
        public RadioButton (Context context, IAttributeSet attrs) : base (context, attrs) { }
        protected RadioButton (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        public override void Toggle ()
        {
            if (!Checked)
                Checked = true;
        }
    }

    [Register ("android/widget/Switch", DoNotGenerateAcw = true)]
    public class Switch : CompoundButton
    {
        public Switch (Context context) : base (context) { }
        public Switch (Context context, IAttributeSet attrs) : base (context, attrs) { }
        protected Switch (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        public Java.Lang.ICharSequence TextOnFormatted { get; set; }
        public Java.Lang.ICharSequence TextOffFormatted { get; set; }
        public string TextOn { get => TextOnFormatted?.ToString (); set => TextOnFormatted = value == null ? null : new Java.Lang.String (value); }
        public string TextOff { get => TextOffFormatted?.ToString (); set => TextOffFormatted = value == null ? null : new Java.Lang.String (value); }
    }

    [Register ("android/widget/ToggleButton", DoNotGenerateAcw = true)]
    public class ToggleButton : CompoundButton
    {
        public ToggleButton (Context context) : base (context) { }
        public ToggleButton (Context context, IAttributeSet attrs) : base (context, attrs) { }
        protected ToggleButton (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
    }
}
