/*
 * Lets the user sign either by drawing on a signature pad or by typing text shown in a chosen
 * font, inside a landscape full-screen modal. OnActivityCreated looks up the views and styles the
 * pad once. OnResume subscribes to view-model, pad and text events, and OnPause removes exactly
 * those, so the handlers run only while the fragment is resumed. The view model pushes colour,
 * font and clear requests through events, and pulls results back through callback events that
 * return PNG bytes, a rendered text image or a date string. Typed text flows from the EditText
 * through a private watcher into the preview TextView and ViewModel.Text.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.ViewModel.Forms;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Droid.Util;
using Obnevio.Mobile.Droid.View.Base;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using ContextCompat = AndroidX.Core.Content.ContextCompat;

namespace Obnevio.Mobile.Droid.View.Forms
{
    [BaseFragment.FullScreenFragmentOrientation(
        PhoneRequirement = FullScreenFragmentOrientationSupport.Landscape,
        TabletRequirement = FullScreenFragmentOrientationSupport.Landscape)]
    public class SignatureView : BaseFragment<SignatureViewModel>, IFullScreenModalFragment
    {
        private ImageButton _greyButton;
        private ImageButton _blueButton;
        private ImageButton _redButton;
        /// <summary>
        /// The colour button currently highlighted; it starts as the grey button and is replaced in
        /// ViewModelOnColorSelected.
        /// </summary>
        private ImageButton _selectedButton;
        private ImageButton _handwritingToggleButton;
        private EditText _editText;
        private TextView _textView;
        private TextView _dateTextView;
        private EventSignaturePadView _signaturePadView;

        /// <summary>
        /// Created once in OnActivityCreated, then attached to and detached from the EditText with
        /// each resume and pause.
        /// </summary>
        private TextWatcher _textWatcher;

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return this.BindingInflate(Resource.Layout.SignatureView, null);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            _greyButton = View.FindViewById<ImageButton>(Resource.Id.greyButton);
            _blueButton = View.FindViewById<ImageButton>(Resource.Id.blueButton);
            _redButton = View.FindViewById<ImageButton>(Resource.Id.redButton);
            _handwritingToggleButton = View.FindViewById<ImageButton>(Resource.Id.handwritingToggleButton);
            _dateTextView = View.FindViewById<TextView>(Resource.Id.dateTextView);
            _textView = View.FindViewById<TextView>(Resource.Id.textView);
            _editText = View.FindViewById<EditText>(Resource.Id.editText);
            _textWatcher = new TextWatcher();

            _signaturePadView = View.FindViewById<EventSignaturePadView>(Resource.Id.signaturePadView);
            // Grey here matches the default branch of ViewModelOnColorSelected and the grey button
            // selected at the end of this method.
            _signaturePadView.StrokeColor = new Color(ContextCompat.GetColor(Context, Resource.Color.foreground_grey));
            _signaturePadView.BackgroundColor = Color.Transparent;
            _signaturePadView.Caption.Visibility = ViewStates.Gone;
            _signaturePadView.StrokeWidth = Setup.ConvertDpToPixel(5);
            _signaturePadView.ClearLabel.Text = string.Empty;
            // The signature line is one pixel high and spans the parent's width. It is aligned to
            // the bottom, with raw pixel margins of 10 at the sides and 5 below.
            var rules = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 1)
            {
                AlignWithParent = true
            };
            rules.SetMargins(10, 0, 10, 5);
            rules.AddRule(LayoutRules.AlignBottom);
            _signaturePadView.SignatureLine.LayoutParameters = rules;
            // The pad starts out cleared; later changes come from
            // SignaturePadViewOnStrokeCompleted and ViewModelOnHandwritingCleared.
            _signaturePadView.IsCleared = true;

            _selectedButton = _greyButton;
            _selectedButton.Selected = true;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Every handler added here is removed in OnPause; adding one without removing it would
            // attach another copy on each resume.
            ViewModel.ViewModeChanged += ViewModelOnViewModeChanged;
            ViewModel.HandwritingCleared += ViewModelOnHandwritingCleared;
            ViewModel.TextCleared += ViewModelOnTextCleared;
            ViewModel.FontSelected += ViewModelOnFontSelected;
            ViewModel.ColorSelected += ViewModelOnColorSelected;
            ViewModel.GetPngBytesAsync += ViewModelOnGetPngBytesAsync;
            ViewModel.GetTextImageAsync += ViewModelOnGetTextImageAsync;
            ViewModel.GetDateText += ViewModelOnGetDateText;
            _signaturePadView.ClearedChanged += SignaturePadViewOnClearedChanged;
            _signaturePadView.StrokeCompleted += SignaturePadViewOnStrokeCompleted;

            _textWatcher.TextChanged += TextWatcherOnTextChanged;
            _editText.AddTextChangedListener(_textWatcher);

            // The font is reapplied on each resume because FontSelected is not handled while
            // paused. An empty asset path falls back to Typeface.Default.
            string fontAssetPath = FontUtil.GetFontAssetPath(ViewModel.SelectedFont);
            _textView.Typeface = !string.IsNullOrEmpty(fontAssetPath)
                ? Typeface.CreateFromAsset(Context.Assets, fontAssetPath)
                : Typeface.Default;
        }

        public override void OnPause()
        {
            base.OnPause();

            ViewModel.ViewModeChanged -= ViewModelOnViewModeChanged;
            ViewModel.HandwritingCleared -= ViewModelOnHandwritingCleared;
            ViewModel.TextCleared -= ViewModelOnTextCleared;
            ViewModel.FontSelected -= ViewModelOnFontSelected;
            ViewModel.ColorSelected -= ViewModelOnColorSelected;
            ViewModel.GetPngBytesAsync -= ViewModelOnGetPngBytesAsync;
            ViewModel.GetTextImageAsync -= ViewModelOnGetTextImageAsync;
            ViewModel.GetDateText -= ViewModelOnGetDateText;
            _signaturePadView.ClearedChanged -= SignaturePadViewOnClearedChanged;
            _signaturePadView.StrokeCompleted -= SignaturePadViewOnStrokeCompleted;

            _textWatcher.TextChanged -= TextWatcherOnTextChanged;
            _editText.RemoveTextChangedListener(_textWatcher);
        }

        private void ViewModelOnViewModeChanged(SignatureViewModel.ViewMode viewMode)
        {
            if (_handwritingToggleButton == null)
                return;
        }

        private void ViewModelOnHandwritingCleared()
        {
            _signaturePadView.Clear();
            _signaturePadView.IsCleared = true;
        }

        private void ViewModelOnTextCleared()
        {
            if (_editText == null)
                return;

            _editText.Text = string.Empty;
        }

        private void ViewModelOnFontSelected(SignatureFont font)
        {
            if (_textView == null)
                return;

            string fontAssetPath = FontUtil.GetFontAssetPath(font);
            _textView.Typeface = !string.IsNullOrEmpty(fontAssetPath)
                ? Typeface.CreateFromAsset(Context.Assets, fontAssetPath)
                : Typeface.Default;
        }

        /// <summary>
        /// Any colour other than Blue or Red falls through to grey. The chosen colour is applied to
        /// the pad strokes, the text preview and the date, so all three match. The highlight then
        /// moves from the old button to the new one.
        /// </summary>
        private void ViewModelOnColorSelected(SignatureColor color)
        {
            if (_selectedButton != null)
                _selectedButton.Selected = false;

            var drawingColor = Color.Transparent;
            switch (color)
            {
                case SignatureColor.Blue:
                    drawingColor = new Color(ContextCompat.GetColor(Context, Resource.Color.foreground_blue));
                    _selectedButton = _blueButton;
                    break;
                case SignatureColor.Red:
                    drawingColor = new Color(ContextCompat.GetColor(Context, Resource.Color.foreground_red));
                    _selectedButton = _redButton;
                    break;
                default:
                    drawingColor = new Color(ContextCompat.GetColor(Context, Resource.Color.foreground_grey));
                    _selectedButton = _greyButton;
                    break;
            }

            _signaturePadView.StrokeColor = drawingColor;
            _textView.SetTextColor(drawingColor);
            _dateTextView.SetTextColor(drawingColor);
            _selectedButton.Selected = true;
        }

        private async Task<byte[]> ViewModelOnGetPngBytesAsync()
        {
            using (var stream = new MemoryStream())
            {
                // Renders the current drawing to a bitmap. PNG is lossless, so the quality of 100
                // has no effect. The bytes are copied out with ToArray before the stream is
                // disposed.
                var bitmap = _signaturePadView.GetImage(true, false);
                await bitmap.CompressAsync(Bitmap.CompressFormat.Png, 100, stream);

                return stream.ToArray();
            }
        }

        private Task<byte[]> ViewModelOnGetTextImageAsync(string text, SignatureFont font, SignatureColor color, bool hasMinWidth)
        {
            // With hasMinWidth the image is at least 2048 wide, otherwise there is no minimum. The
            // text is drawn at size 512 by FontUtil.
            int minWidth = hasMinWidth ? 2048 : 0;
            return FontUtil.GetTextImageAsync(Context, text, font, color, 512f, minWidth);
        }

        private string ViewModelOnGetDateText(DateTime date)
        {
            // Uses the current culture's short date pattern, so the text varies by locale.
            return date.ToShortDateString();
        }

        private void SignaturePadViewOnClearedChanged(object sender, EventArgs e)
        {
            // Inverts the pad's flag: a cleared pad means no handwriting content, and a drawn one
            // means content is present.
            ViewModel.HasHandwritingContent = !_signaturePadView.IsCleared;
        }

        private void SignaturePadViewOnStrokeCompleted(object sender, EventArgs e)
        {
            // The clear label's visibility is used to judge content: a visible label means the pad
            // holds strokes. Its text was emptied in OnActivityCreated, so only its visibility
            // matters.
            bool isCleared = _signaturePadView.ClearLabel.Visibility != ViewStates.Visible;
            _signaturePadView.IsCleared = isCleared;
        }

        private void TextWatcherOnTextChanged()
        {
            string text = _editText.Text;
            // The chained assignment copies the EditText text into the preview TextView and then
            // into the view model.
            ViewModel.Text = _textView.Text = text;
        }

        /// <summary>
        /// Bridges Android's ITextWatcher to a parameterless .NET event. It derives from
        /// Java.Lang.Object so it can be passed to Java, and INoCopySpan keeps it from being copied
        /// along with the text's spans.
        /// </summary>
        private class TextWatcher : Java.Lang.Object, ITextWatcher, INoCopySpan
        {
            public event Action TextChanged;

            public void AfterTextChanged(IEditable s)
            {
                // Fires only after the edit is applied, so the handler reads the final text; the
                // before and during callbacks stay empty.
                OnTextChanged();
            }

            public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
            {
            }

            public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
            {
            }

            private void OnTextChanged()
            {
                // The delegate is copied to a local first, so an unsubscribe between the null
                // check and the call cannot cause a null invocation.
                var handler = TextChanged;
                handler?.Invoke();
            }
        }
    }
}
