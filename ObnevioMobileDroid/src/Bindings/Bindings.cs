/*
 * Custom MvvmCross target bindings push view-model values onto Android views. They animate a
 * bottom toolbar in and out, style a form action button, pick camera-option and annotation-type
 * images, set content descriptions, and keep an EditText in step with a FieldValueViewModel. Each
 * binding casts its target view in the constructor or in SetValueImpl, which MvvmCross calls with
 * each new source value. The EditText binding pairs an AfterTextChanged handler, which writes
 * typed text back to the view model, with a TextWatcher that runs the view model's character
 * filter on each edit and can veto it, replace the text or move the cursor. The watcher records
 * the pre-edit text in BeforeTextChanged, which Android calls before OnTextChanged, and detaches
 * itself while it rewrites text so its own changes do not re-enter it.
 */
using System;
using MvvmCross.Platforms.Android.Binding.Target;
using MvvmCross.Binding;
using Obnevio.Mobile.Core.ViewModel.Forms;
using Android.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;
using Android.Widget;
using Java.Lang;
using System.Windows.Input;
using System.ComponentModel;
using Android.Net;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using MvvmCross;
using Obnevio.Mobile.Core.ViewModel.Metadata;
using Obnevio.Mobile.Droid.Bindings.Views;
using Java.Interop;
using Android.Locations;
using MvvmCross.Platforms.Android;
using CheckBox = Android.Widget.CheckBox;
using Color = Android.Graphics.Color;
using EditText = Android.Widget.EditText;
using FrameLayout = Android.Widget.FrameLayout;
using ImageView = Android.Widget.ImageView;
using TextView = Android.Widget.TextView;
using RadioButton = Android.Widget.RadioButton;
using RadioGroup = Android.Widget.RadioGroup;
using Spinner = Android.Widget.Spinner;
using Android.Views.Animations;
using Android.Text;
using Android.Text.Style;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Android.Graphics.Drawables.Shapes;
using Android.Graphics.Drawables;
using System.Drawing.Drawing2D;
using Android.Graphics;
using Android.Text.Method;
using Java.Lang.Reflect;
using MvvmCross.Plugin.Messenger;
using Object = Java.Lang.Object;
using AndroidX.Fragment.App;
using MvvmCross.Converters;

namespace Obnevio.Mobile.Droid.Bindings
{
    /// <summary>
    /// Shows or hides a bottom toolbar from a bool, animating each change after the first value.
    /// </summary>
    public class BottomToolbarVisibilityBinding : MvxAndroidTargetBinding
    {
        /// <summary>
        /// Last visibility applied, used to ignore repeated values so the same animation is not
        /// restarted.
        /// </summary>
        private bool _currentValue;
        /// <summary>
        /// True until the first value arrives; that value is applied at once without animation.
        /// </summary>
        private bool _first = true;
        private readonly Android.Views.View _viewTarget;
        /// <summary>
        /// Both animations are loaded once per binding from the application context and reused for
        /// every change.
        /// </summary>
        private readonly Android.Views.Animations.Animation _slideInBottom = AnimationUtils.LoadAnimation(Android.App.Application.Context, Resource.Anim.slide_in_bottom);
        private readonly Android.Views.Animations.Animation _slideOutBottom = AnimationUtils.LoadAnimation(Android.App.Application.Context, Resource.Anim.slide_out_bottom);

        public BottomToolbarVisibilityBinding(object target) : base(target)
        {
            // Both animations share one end handler, which tells them apart by sender.
            _slideInBottom.AnimationEnd += OnAnimationEnd;
            _slideOutBottom.AnimationEnd += OnAnimationEnd;
            _viewTarget = (Android.Views.View) target;
        }

        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);
            // The handlers are removed so the animation objects no longer call back into this
            // disposed binding.
            _slideInBottom.AnimationEnd -= OnAnimationEnd;
            _slideOutBottom.AnimationEnd -= OnAnimationEnd;
        }

        public override Type TargetType
        {
            get { return typeof(bool); }
        }

        protected override void SetValueImpl(object target, object value)
        {
            var visibility = (bool)value;
            if (!_first)
            {
                if (_currentValue == visibility)
                {
                    //ignore
                    return;
                }

                // The view must be visible while either animation runs; for a slide-out it becomes
                // Gone only in OnAnimationEnd.
                _viewTarget.Visibility = ViewStates.Visible;
                if (visibility)
                {
                    // FillAfter keeps the view at the animation's end position instead of snapping
                    // back to where it started.
                    _slideInBottom.FillAfter = true;
                    _viewTarget.StartAnimation(_slideInBottom);
                }
                else
                {
                    _slideOutBottom.FillAfter = true;
                    _viewTarget.StartAnimation(_slideOutBottom);
                }

                _currentValue = visibility;
            }
            else
            {
                // First value: for example false sets Gone immediately, with no slide-out.
                _viewTarget.Visibility = visibility ? ViewStates.Visible : ViewStates.Gone;
                _currentValue = visibility;
                _first = false;
            }
        }

        void OnAnimationEnd(object sender, Android.Views.Animations.Animation.AnimationEndEventArgs e)
        {
            // Only the end of a slide-out hides the view; a finished slide-in leaves it Visible.
            if (sender == _slideOutBottom)
            {
                _viewTarget.Visibility = ViewStates.Gone;
            }
        }
    }

    /// <summary>
    /// Colors a Button's text, fill and border from a TaskAction's RGB values.
    /// </summary>
    public class ButtonFormActionStyleBinding : MvxAndroidTargetBinding
    {
        /// <summary>
        /// Last action applied; a value equal to it is skipped so the background drawable is not
        /// rebuilt.
        /// </summary>
        private FormViewModel.TaskAction _action;

        public ButtonFormActionStyleBinding(object target) : base(target)
        {
        }

        public override Type TargetType
        {
            get { return typeof(FormViewModel.TaskAction); }
        }

        /// <summary>
        /// Splits a 24-bit 0xRRGGBB integer into channels, e.g. 0x336699 gives red 0x33, green 0x66
        /// and blue 0x99; bits above the lowest 24 are dropped.
        /// </summary>
        private Color Rgb2Color(int rgb)
        {
            return new Color((byte) ((rgb >> 16) & 0xFF), (byte) ((rgb >> 8) & 0xFF), (byte) (rgb & 0xFF));
        }

        protected override void SetValueImpl(object target, object value)
        {
            var action = (FormViewModel.TaskAction) value;
            var button = (Button) target;
            // A null action or null target leaves the button unchanged and does not update
            // _action.
            if (null != action && null != button)
            {
                if (_action == action) return;
                _action = action;

                button.SetTextColor(Rgb2Color(action.Color));

                // A new GradientDrawable replaces the button background, using BackgroundColor as
                // fill and a border of BorderWidth pixels in BorderColor.
                var shape = new Android.Graphics.Drawables.GradientDrawable();
                shape.SetColor((int) Rgb2Color(action.BackgroundColor));
                shape.SetStroke(action.BorderWidth, Rgb2Color(action.BorderColor));
                button.Background = shape;
            }
        }
    }
    /// <summary>
    /// Switches an ImageButton's background between selected and unselected drawables from a bool,
    /// one way from view model to view.
    /// </summary>
    public class CameraPreviewOptionButtonBinding : MvxAndroidTargetBinding
    {
        private bool _currentValue;
        public CameraPreviewOptionButtonBinding(Android.Widget.ImageButton button) : base(button)
        {
        }

        public override Type TargetType
        {
            get { return typeof(bool); }
        }

        public override MvxBindingMode DefaultMode
        {
            get { return MvxBindingMode.OneWay; }
        }

        protected ImageButton Button => (ImageButton)Target;

        protected override void SetValueImpl(object target, object value)
        {
            _currentValue = (bool)value;
            ChangeButtonBackground();
        }

        private void ChangeButtonBackground()
        {
            var button = Button;
            // If the target is null, the background is left as it is.
            if (button != null)
            {
                button.Background = _currentValue
                    ? button.Context.GetDrawable(Resource.Drawable.ic_cameraPreview_preview_selected_bg)
                    : button.Context.GetDrawable(Resource.Drawable.ic_cameraPreview_preview_unselect_bg);
            }
        }
    }

    /// <summary>
    /// Picks a thumbnail icon for an annotation from its AnnotationType.
    /// </summary>
    public class ImageViewAnnotationInfoBinding : MvxAndroidTargetBinding
    {
        public ImageViewAnnotationInfoBinding(Android.Views.View view) : base(view)
        {
        }

        public override Type TargetType
        {
            get { return typeof(AnnotationInfo); }
        }

        protected override void SetValueImpl(object target, object value)
        {
            var imageView = (ImageView)target;
            var annotationInfo = value as AnnotationInfo;
            // A null value, or one that is not an AnnotationInfo, leaves the current image in
            // place.
            if (annotationInfo == null)
            {
                return;
            }

            switch (annotationInfo.Type)
            {
                case AnnotationType.Arrow:
                    imageView.SetImageResource(Resource.Drawable.ic_ActivityThumbView_arrow);
                    break;
                case AnnotationType.Bitmap:
                    imageView.SetImageResource(Resource.Drawable.ic_ActivityThumbView_image);
                    break;
                case AnnotationType.Cross:
                    imageView.SetImageResource(Resource.Drawable.ic_ActivityThumbView_cross);
                    break;
                case AnnotationType.Ellipse:
                    imageView.SetImageResource(Resource.Drawable.ic_ActivityThumbView_ellipse);
                    break;
                case AnnotationType.Freehand:
                    imageView.SetImageResource(Resource.Drawable.ic_ActivityThumbView_textartifact);
                    break;
                case AnnotationType.Highlight:
                    imageView.SetImageResource(Resource.Drawable.ic_ActivityThumbView_freehand);
                    break;
                case AnnotationType.Line:
                    imageView.SetImageResource(Resource.Drawable.ic_ActivityThumbView_line);
                    break;
                case AnnotationType.Note:
                    imageView.SetImageResource(Resource.Drawable.ic_ActivityThumbView_note);
                    break;
                case AnnotationType.Pencil:
                    imageView.SetImageResource(Resource.Drawable.ic_ActivityThumbView_freehand);
                    break;
                case AnnotationType.Polygon:
                    imageView.SetImageResource(Resource.Drawable.ic_ActivityThumbView_polygon);
                    break;
                case AnnotationType.Rectangle:
                    imageView.SetImageResource(Resource.Drawable.ic_ActivityThumbView_rectangle);
                    // Rectangles first get the plain icon; a RectangleAnnotationInfo with the
                    // Rounded or Oval box style then replaces it, and any other style or missing
                    // info keeps the plain one.
                    RectangleAnnotationInfo rectangleInfo = annotationInfo.MoreInfoObject as RectangleAnnotationInfo;
                    if (rectangleInfo != null)
                    {
                        switch (rectangleInfo.BoxStyle)
                        {
                            case AnnotationBoxStyle.Rounded:
                                imageView.SetImageResource(Resource.Drawable.ic_ActivityThumbView_rectangle_rounded);
                                break;
                            case AnnotationBoxStyle.Oval:
                                imageView.SetImageResource(Resource.Drawable.ic_ActivityThumbView_rectangle_oval);
                                break;
                        }
                    }
                    break;
                case AnnotationType.Redaction:
                    imageView.SetImageResource(Resource.Drawable.ic_ActivityThumbView_redact);
                    break;
                case AnnotationType.Stamp:
                    imageView.SetImageResource(Resource.Drawable.ic_ActivityThumbView_stamp);
                    break;
                case AnnotationType.Text:
                    imageView.SetImageResource(Resource.Drawable.ic_ActivityThumbView_textartifact);
                    break;
                // Types without a case fall back to an alert icon.
                default:
                    imageView.SetImageResource(Resource.Drawable.ic_annotation_alert);
                    break;
            }
        }
    }

    public class TextEnableBinding : MvxAndroidTargetBinding
    {
        protected Android.Views.View ItemView { get { return (Android.Views.View)Target; } }

        public TextEnableBinding(Android.Views.View view) : base(view)
        {
        }

        public override MvxBindingMode DefaultMode
        {
            get { return MvxBindingMode.TwoWay; }
        }

        public override Type TargetType
        {
            get { return typeof(bool); }
        }

        protected override void SetValueImpl(object target, object value)
        {
        }
    }

    /// <summary>
    /// Sets a view's accessibility content description from a string.
    /// </summary>
    public class ViewContentDescriptionBinding : MvxAndroidTargetBinding
    {
        protected Android.Views.View ItemView { get { return (Android.Views.View)Target; } }

        public ViewContentDescriptionBinding(Android.Views.View view) : base(view)
        {
        }

        public override MvxBindingMode DefaultMode
        {
            get { return MvxBindingMode.TwoWay; }
        }

        public override Type TargetType
        {
            get { return typeof(string); }
        }

        protected override void SetValueImpl(object target, object value)
        {
            // A value that is not a string clears the description to null.
            ItemView.ContentDescription = value as string;
        }
    }
    /// <summary>
    /// Binds an EditText to a FieldValueViewModel in both directions and enforces the view model's
    /// character filter through a TextWatcher.
    /// </summary>
    class EditTextFieldConstraintBinding : MvxAndroidTargetBinding
    {
        private readonly EditText _viewTarget;
        private FieldValueViewModel _viewModel;
        /// <summary>
        /// Shared watcher whose filter function is swapped whenever the view model changes or the
        /// view model sets the text itself.
        /// </summary>
        private TextWatcher _textWatcher;

        public EditTextFieldConstraintBinding(object target) 
            : base(target)
        {
            _viewTarget = (EditText)target;
            // Typed text flows back to the view model through this handler; the watcher only
            // filters edits.
            _viewTarget.AfterTextChanged += OnAfterTextChanged;
            _textWatcher = new TextWatcher(_viewTarget, 1);
            _viewTarget.AddTextChangedListener(_textWatcher);
        }

        private void OnAfterTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            if(null != _viewModel)
            {
                // Comparing first avoids a redundant DisplayValue change when the text was just
                // set from the view model.
                if(_viewModel.DisplayValue != _viewTarget.Text)
                {
                    _viewModel.DisplayValue = _viewTarget.Text;
                }
            }
        }

        public override Type TargetType
        {
            get { return typeof(Func<string, int, int, string, Action<string>, Action<int>, bool>); }
        }

        protected override void SetValueImpl(object target, object value)
        {
            // The old view model is unhooked first so its later changes no longer reach this view.
            if(null != _viewModel)
            {
                _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
                
                _textWatcher.ShouldTextFieldChangeCharactersFunc = null;
            }

			_viewModel = value as FieldValueViewModel;

            if (null != _viewModel)
            {
                // The filter is still null here, so the initial display value is set without
                // passing the character check; AfterTextChanged then sees equal text and writes
                // nothing back.
                _viewTarget.Text = _viewModel.DisplayValue;

                _textWatcher.ShouldTextFieldChangeCharactersFunc = _viewModel.ShouldTextFieldChangeCharactersFunc;

                _viewModel.PropertyChanged += OnViewModelPropertyChanged;
            }
            if (_viewModel == null) return;

            // The keyboard type follows the field type; unlisted types get plain text.
            switch (_viewModel.Type)
            {
                case FieldType.FIELD_TYPE_STRING:
                    _viewTarget.InputType = Android.Text.InputTypes.ClassText;
                    break;
                case FieldType.FIELD_TYPE_LONG:
                    // Number fields use the phone keypad class, and Currency and Float use the
                    // number class with the decimal flag.
                    _viewTarget.InputType = Android.Text.InputTypes.ClassPhone;
                    break;
                case FieldType.FIELD_TYPE_SHORT:
                    _viewTarget.InputType = Android.Text.InputTypes.ClassNumber;
                    break;
                case FieldType.FIELD_TYPE_NUMBER:
                    _viewTarget.InputType = Android.Text.InputTypes.ClassNumber | Android.Text.InputTypes.NumberFlagDecimal;
                    break;
                default:
                    _viewTarget.InputType = Android.Text.InputTypes.ClassText;
                    break;
            }
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only DisplayValue changes are mirrored into the view; other properties are ignored.
            if(e.PropertyName == "DisplayValue")
            {
                if (_viewTarget.Text != _viewModel.DisplayValue)
                {
                	// The filter is removed while the view model's own value is written, so that
                	// value cannot be rejected or rewritten, and is restored afterwards.
                	_textWatcher.ShouldTextFieldChangeCharactersFunc = null;
                
                    _viewTarget.Text = _viewModel.DisplayValue;
                    _textWatcher.ShouldTextFieldChangeCharactersFunc = _viewModel.ShouldTextFieldChangeCharactersFunc;
                }
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            // When isDisposing is false, only base.Dispose runs.
            if (isDisposing)
            {
                _viewTarget.AfterTextChanged -= OnAfterTextChanged;
                if (null != _viewModel)
                {
                    _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
                }

                if (_textWatcher != null)
                {
                    _textWatcher.switchFlag();
                    // Failures while removing the listener are swallowed so base.Dispose still
                    // runs.
                    try
                    {
                        _viewTarget.RemoveTextChangedListener(_textWatcher);
                    }
                    catch
                    {
                    }
                    _textWatcher = null;
                }
            }
            base.Dispose(isDisposing);
        }
    }

    /// <summary>
    /// Android text watcher that, when a filter function is set, asks it to approve each edit and
    /// then keeps, replaces or reverts the EditText's text and cursor.
    /// </summary>
    public class TextWatcher : Object, ITextWatcher
	{
        private EditText TextField;
        private int _flag;

        /// <summary>
        /// Edit start, replaced-character count and pre-edit text, recorded in BeforeTextChanged
        /// and read in OnTextChanged.
        /// </summary>
        public int location;
        public int length;
        public string original;
        /// <summary>
        /// Characters inserted by the current edit.
        /// </summary>
        public string replacementString;
	
        private int tempLocation;
		/// <summary>
		/// Filter arguments: pre-edit text, edit start, replaced length, inserted text, a callback
		/// to set new text and a callback to place the cursor; returning true accepts the edit.
		/// </summary>
		public Func<string, int, int, string, Action<string>, Action<int>, bool> ShouldTextFieldChangeCharactersFunc { get; set; }

		public TextWatcher(EditText inputTextField, int flag) 
		{
			TextField = inputTextField;
			_flag = flag;
		}

        public void switchFlag()
        {
            _flag = -1;
        }

		public void AfterTextChanged(IEditable s)
		{
        }

		public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
		{ 
            // Android calls this before OnTextChanged for the same edit, so the filter sees the
            // text as it was.
            original = s.ToString();
            location = start;
            length = count;
		}

		public void OnTextChanged(ICharSequence s, int start, int before, int count)
		{   
			var check = false;
            var skipLoop = false;
            int CursorReselectionSpecialForAndroid= 0;

			// Without a filter, every edit is kept as typed.
			if (null != ShouldTextFieldChangeCharactersFunc)
			{
                // In the new text the inserted characters begin at start and span count, e.g.
                // typing "c" at the end of "ab" gives "c".
                replacementString = s.ToString().Substring(start, count);

                // The watcher detaches itself so the SetText and SetSelection calls below do not
                // re-enter OnTextChanged; it is added back afterwards.
                TextField.RemoveTextChangedListener(this);
                if(ShouldTextFieldChangeCharactersFunc(original, location, length, replacementString, (string newText) => {
                    if(null != newText)
                    {
                        // The text-setting callback marks check so that a rejected edit does not
                        // then revert to the original.
                        TextField.SetText(newText.ToCharArray(), 0, newText.Length);
                        check = true;
                    }
                }, (int cursorPoint) =>
                {
                    // The cursor callback also records the position so it can be reapplied once
                    // the listener is back.
                    skipLoop = true;
                    CursorReselectionSpecialForAndroid = cursorPoint;
                    TextField.SetSelection(cursorPoint, cursorPoint);
                }))
                {
                    // Accepted edit: the cursor goes after the inserted text, e.g. location 2 with
                    // "c" gives position 3.
                    tempLocation = location + replacementString.Length;
                    TextField.SetSelection(tempLocation, tempLocation);
                }
                else
                {
                    tempLocation = -1;

                    // Rejected without new text: the pre-edit text is restored with the cursor at
                    // the edit start.
                    if (!check)
                    {
                        TextField.SetText(original.ToCharArray(), 0, original.Length);
                        TextField.SetSelection(location, location);
                    }
                }
                TextField.AddTextChangedListener(this);
            }


            // Reapplies the cursor position the filter asked for, after any selection set above.
            if (skipLoop)
            {
                skipLoop = false;
                TextField.SetSelection(CursorReselectionSpecialForAndroid, CursorReselectionSpecialForAndroid);
            }
        }
    }
}
