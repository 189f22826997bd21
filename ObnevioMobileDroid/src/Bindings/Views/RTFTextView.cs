/*
 * Shows a page's text in an EditText and marks annotated ranges, search hits and one selected
 * block with spans. Every change to Annotations, Offsets, Spannable or SelectedAnnotationInfo runs
 * ReloadAnnotation. It builds a new SpannableString, applies spans in a fixed order so later marks
 * cover earlier ones, and sets it on the view. IsTextEditable turns typing on and off through the
 * key listener. Typed changes flow out through HasTextChanged and ModifiedPageText, and resetting
 * HasTextChanged to false shows the last Spannable text again.
 */
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Util;
using Android.Widget;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Network.Document;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Color = Android.Graphics.Color;

namespace Obnevio.Mobile.Droid.Bindings.Views {
    /// <summary>
    /// Registers the class under this Java name so layouts can refer to it.
    /// </summary>
    [global::Android.Runtime.RegisterAttribute("obnevio.mobile.droid.bindings.views.RTFTextView")]
    public class RTFTextView : EditText {

        #region Fields

        private ObservableCollection<AnnotationInfo> _annotations;
        private List<SearchResultOffset> _offsets;
        private ISpannable _spannable;
        /// <summary>
        /// Last text given through Spannable, shown again when HasTextChanged goes from true to
        /// false.
        /// </summary>
        private string _originText;
        private AnnotationInfo _selectedAnnotationInfo;
        private bool _isTextEditable;
        private bool _hasTextChanged;
        private string _modifiedPageText;
        /// <summary>
        /// True from a block selection until the next OnSelectionChanged, which then removes the
        /// selection style.
        /// </summary>
        private bool _isSelecting;

        #endregion Fields

        #region Public Properties
        public ObservableCollection<AnnotationInfo> Annotations {
            get {
                return _annotations;
            }

            // The old collection is unhooked before the new one is stored, so only the current
            // collection triggers reloads. A null value leaves no collection hooked.
            set {
                if (_annotations != null) {
                    _annotations.CollectionChanged -= OnAnnotationListChangedListener;
                }

                _annotations = value;

                if (_annotations != null) {
                    _annotations.CollectionChanged += OnAnnotationListChangedListener;
                }
            }
        }

        /// <summary>
        /// Read only during ReloadAnnotation; when true the text is set with no spans at all, and
        /// changing it alone does not reload.
        /// </summary>
        public bool IsTextHtmlFormat { get; set; }

        // intentionally use a declaring class type rather than an interface type here for the
        // binding system to unbind properly
        public List<SearchResultOffset> Offsets {
            get {
                return _offsets;
            }

            set {
                // Reloads from the text currently shown, so search hits are laid over the
                // annotations again. A null or empty list simply drops earlier hits.
                _offsets = value;

                ReloadAnnotation(this.Spannable);
            }
        }

        public string Spannable {
            get {
                // Returns the shown text without spans, which is what every internal reload passes
                // back in; it is null before the first non-blank value.
                return _spannable?.ToString();
            }

            set {
                // The reload runs before _originText is stored. A blank value is still stored but
                // leaves the shown text and spans as they were.
                ReloadAnnotation(value);
                this._originText = value;
            }
        }

        public AnnotationInfo SelectedAnnotationInfo {
            get {
                return _selectedAnnotationInfo;
            }

            set {
                _selectedAnnotationInfo = value;

                // Only a block with text positions triggers a reload. Any other value, including
                // null, is just stored and leaves an earlier selection style in place.
                if (_selectedAnnotationInfo?.MoreInfoObject is BlockAnnotationInfo selectedMoreInfo && selectedMoreInfo.hasTextPos) {
                    ReloadAnnotation(this.Spannable, selectedMoreInfo);
                    // The flag is set after the reload, so a selection change raised while that
                    // reload sets the text does not end the selection at once.
                    _isSelecting = true;
                }
            }
        }

        /// <summary>
        /// The paired events are raised only from OnSelectionChanged, not by these setters.
        /// </summary>
        public int CurrentSelectionStart { get; set; }

        public event EventHandler CurrentSelectionStartChanged;

        public int CurrentSelectionEnd { get; set; }

        public event EventHandler CurrentSelectionEndChanged;

        /// <summary>
        /// Invoked with true when a block selection ends. It is called without a null check, so it
        /// must be set before SelectedAnnotationInfo selects a block.
        /// </summary>
        public System.Windows.Input.ICommand ReleaseTextViewSelectingCommand { get; set; }

        public bool IsTextEditable {
            get {
                return _isTextEditable;
            }

            set {
                _isTextEditable = value;

                // Takes the default key listener of a newly made EditText so the view accepts
                // typing, then hooks OnEditingText and asks for the soft keyboard.
                if (value) {
                    KeyListener = (new EditText(global::Android.App.Application.Context.ApplicationContext)).KeyListener;

                    TextChanged += OnEditingText;

                    // Show the keyboard
                    global::Android.App.Application.Context.GetSystemService(Context.InputMethodService).JavaCast<Android.Views.InputMethods.InputMethodManager>().ShowSoftInput(this, Android.Views.InputMethods.ShowFlags.Implicit);
                } else {
                    // Clearing the key listener stops typing; edits already made stay in the text.
                    KeyListener = null;
                    TextChanged -= OnEditingText;
                }
            }
        }

        // After editing the text, HasTextChanged is confirmed by users, we modify the database (in the view model)
        // If not, we do not modify it, and the text will remain old
        private void OnEditingText(object sender, Android.Text.TextChangedEventArgs e) {
            // Every text change marks the text as changed, which raises HasTextChangedChanged only
            // on the first one, and pushes out the full current text.
            HasTextChanged = true;

            ModifiedPageText = this.Text;
        }

        public bool HasTextChanged {
            get {
                return _hasTextChanged;
            }

            // Only transitions act. False to true raises HasTextChangedChanged; true to false
            // raises nothing but reloads _originText, undoing the edits on screen. Setting the
            // current value again does nothing.
            set {
                //if value is set from false to true
                if (!_hasTextChanged && value) {
                    _hasTextChanged = value;

                    HasTextChangedChanged?.Invoke(this, EventArgs.Empty);
                } else if (_hasTextChanged && !value) { //if we set the value from true to false

                    _hasTextChanged = value;

                    ReloadAnnotation(_originText);
                }
            }
        }
        public event EventHandler HasTextChangedChanged;

        public string ModifiedPageText {
            get {
                return _modifiedPageText;
            }

            set {
                _modifiedPageText = value;
                // Raised on every set, even when the text is unchanged.
                ModifiedPageTextChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler ModifiedPageTextChanged;
        #endregion Public Properties

        #region Event Listeners

        /// <summary>
        /// Any add, remove or reset rebuilds from the shown text without a block, dropping any
        /// selected-block style.
        /// </summary>
        private void OnAnnotationListChangedListener(object sender, NotifyCollectionChangedEventArgs e) {
            ReloadAnnotation(Spannable);
        }

        /// <summary>
        /// To enable the hightlight for text in Android
        /// </summary>
        /// <param name="value"></param>
        /// <param name="blockInfo"></param>
        private void ReloadAnnotation(string value, BlockAnnotationInfo blockInfo = null) {
            // Blank text returns before anything changes, including the key listener.
            if (string.IsNullOrWhiteSpace(value)) {
                return;
            }

            // A default key listener is in place while the text is set and is cleared at the end,
            // so every reload leaves the view with no key listener.
            KeyListener = (new EditText(global::Android.App.Application.Context.ApplicationContext)).KeyListener;

            // A new SpannableString means all earlier spans are dropped and rebuilt rather than
            // patched.
            _spannable = new SpannableString(value);

            if (!IsTextHtmlFormat) {
                if (Annotations != null) {
                    foreach (var annotation in Annotations) {
                        // only add blocks which having text positions and valid in span range
                        if (annotation.MoreInfoObject is BlockAnnotationInfo moreInfo) {
                            // The bounds are checked against the new value. The end is
                            // inclusive: a block at 3..5 spans 3 to 6.
                            if (moreInfo.hasTextPos && moreInfo.textEndPos < value.Length && moreInfo.textStartPos < value.Length && moreInfo.textStartPos >= 0) {
                                // Annotation colors keep red in the lowest byte, so 0x0000FF gives
                                // red 255, green 0, blue 0.
                                Color androidColor = new Color((byte)(moreInfo.Color & 255), (byte)(moreInfo.Color >> 8 & 255), (byte)(moreInfo.Color >> 16 & 255));

                                switch (annotation.Type) {
                                    case AnnotationType.Hilite:
                                        if (moreInfo.Color != 0xFFFFFF) {
                                            _spannable.SetSpan(new BackgroundColorSpan(androidColor), moreInfo.textStartPos, moreInfo.textEndPos + 1, SpanTypes.InclusiveInclusive);
                                        } else {
                                            _spannable.SetSpan(new BackgroundColorSpan(Color.LightGray), moreInfo.textStartPos, moreInfo.textEndPos + 1, SpanTypes.InclusiveInclusive);
                                        }

                                        break;

                                    case AnnotationType.Redaction:
                                        //redact the space
                                        _spannable.SetSpan(new StrikethroughSpan(), moreInfo.textStartPos, moreInfo.textEndPos + 1, SpanTypes.InclusiveInclusive);

                                        // font color to selected rectangle color
                                        _spannable.SetSpan(new ForegroundColorSpan(androidColor), moreInfo.textStartPos, moreInfo.textEndPos + 1, SpanTypes.InclusiveInclusive);
                                        break;

                                    // show underline only for fake redactions
                                    case AnnotationType.FakeRedaction:
                                        _spannable.SetSpan(new UnderlineSpan(), moreInfo.textStartPos, moreInfo.textEndPos + 1, SpanTypes.InclusiveInclusive);

                                        // font color
                                        _spannable.SetSpan(new ForegroundColorSpan(androidColor), moreInfo.textStartPos, moreInfo.textEndPos + 1, SpanTypes.InclusiveInclusive);
                                        break;
                                }
                            } // valid text positions
                        }
                    } // for each loop for annotations

                    //show hollow redactions above all highlights
                    foreach (var annotation in Annotations) {
                        // only add blocks which having text positions and valid in span range
                        if (annotation.MoreInfoObject is BlockAnnotationInfo moreInfo) {
                            if (moreInfo.hasTextPos && moreInfo.textEndPos < value.Length && moreInfo.textStartPos < value.Length && moreInfo.textStartPos >= 0) {
                                if (annotation.Type == AnnotationType.HollowRedaction) {
                                    // A white hollow redaction gets only a light gray background.
                                    // Any other color gives a black background with light gray
                                    // text, whatever the annotation's own color is.
                                    if (moreInfo.Color == 0xFFFFFF) {
                                        _spannable.SetSpan(new BackgroundColorSpan(Color.LightGray), moreInfo.textStartPos, moreInfo.textEndPos + 1, SpanTypes.InclusiveInclusive);
                                    } else {
                                        _spannable.SetSpan(new BackgroundColorSpan(Color.Black), moreInfo.textStartPos, moreInfo.textEndPos + 1, SpanTypes.InclusiveInclusive);
                                        _spannable.SetSpan(new ForegroundColorSpan(Color.LightGray), moreInfo.textStartPos, moreInfo.textEndPos + 1, SpanTypes.InclusiveInclusive);
                                    }
                                }
                            } // valid text positions
                        }
                    } // for each loop for annotations
                } // if annotations are defined

                if (Offsets != null && Offsets.Count > 0) {
                    // SearchHitColor is plain RGB with blue in the lowest byte, the reverse of
                    // annotation colors: 0x123456 gives red 0x12, green 0x34, blue 0x56.
                    int rgb = SearchHitColor;
                    byte blue = (byte)(rgb % 256);
                    byte green = (byte)((rgb >> 8) % 256);
                    byte red = (byte)((rgb >> 16) % 256);

                    Color androidColor = new Color(red, green, blue);

                    foreach (SearchResultOffset offset in Offsets) {
                        // The hit end is exclusive, and a hit is applied only when Offset + Length
                        // is less than the text length. With length 10, a hit at offset 6 of
                        // length 4 reaches the last character and is skipped.
                        if (offset.Offset + offset.Length < value.Length) {
                            _spannable.SetSpan(
                                new BackgroundColorSpan(androidColor),
                                offset.Offset,
                                offset.Offset + offset.Length,
                                SpanTypes.InclusiveInclusive);
                        }
                    }
                }

                // The selected block is drawn last so its dark-blue and white style covers every
                // other mark, when its range fits the text.
                if (blockInfo != null && blockInfo.textStartPos >= 0 && blockInfo.textStartPos < value.Length && blockInfo.textEndPos < value.Length) {
                    _spannable.SetSpan(new BackgroundColorSpan(Color.DarkBlue), blockInfo.textStartPos, blockInfo.textEndPos + 1, SpanTypes.InclusiveInclusive);
                    _spannable.SetSpan(new ForegroundColorSpan(Color.White), blockInfo.textStartPos, blockInfo.textEndPos + 1, SpanTypes.InclusiveInclusive);
                }
            } //if isTextHtmlFormat is false

            // BufferType.Spannable keeps the spans attached to the text set on the view.
            this.SetText(_spannable, BufferType.Spannable);

            KeyListener = null;
        }

        /// <summary>
        /// Default search-hit color, read as RGB by ReloadAnnotation.
        /// </summary>
        public int SearchHitColor { get; set; } = 0xBED5DF;

        #endregion Event Listeners

        #region Constructor

        // This constructor is necessary so Android can automatically construct it from XML
        public RTFTextView(Context context, IAttributeSet attrs)
            : base(context, attrs) {
            Initialize();
        }

        // This constructor is required for defining a custom style with a defStyle
        public RTFTextView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle) {
            Initialize();
        }

        #endregion Constructor

        #region Public Methods
        private void Initialize() {
        }

        #endregion Public Methods

        #region Protected Methods
        /// <summary>
        /// After the base handling, the new bounds are stored and both events are raised, start
        /// first. If a block selection is showing, the first selection change clears the flag,
        /// rebuilds the spans without the block and runs ReleaseTextViewSelectingCommand.
        /// </summary>
        protected override void OnSelectionChanged(int selStart, int selEnd) {
            base.OnSelectionChanged(selStart, selEnd);
            CurrentSelectionStart = this.SelectionStart;
            CurrentSelectionStartChanged?.Invoke(this, EventArgs.Empty);

            CurrentSelectionEnd = this.SelectionEnd;
            CurrentSelectionEndChanged?.Invoke(this, EventArgs.Empty);

            if (_isSelecting) {
                this._isSelecting = false;

                ReloadAnnotation(Spannable);
                ReleaseTextViewSelectingCommand.Execute(true);
            }
        }
        #endregion Protected Methods
    }
}
