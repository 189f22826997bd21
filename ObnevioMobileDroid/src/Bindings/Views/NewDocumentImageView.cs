/*
 * Shows a document image in a NewDocumentImageScrollView and swaps it for a centred large progress
 * spinner while the image container reports that it is not ready. The bindable properties pass
 * straight through to the inner scroll view, so values bound here reach it directly. The
 * container's ImageChanged event carries the ready flag. That flag is applied on the hosting
 * Activity's UI thread and then forces a new layout, where OnLayout uses it to pick which of the
 * two children is visible and how it is placed.
 */
using Android.Content;
using Android.Views;
using Android.Util;
using MvvmCross.Plugin.File;
using Android.Widget;
using System.Windows.Input;
using Obnevio.Mobile.Droid.Util;
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    public class NewDocumentImageView : ViewGroup
    {
        /// <summary>
        /// Starts true, so the image view is shown until the container first reports that it is not
        /// ready.
        /// </summary>
        private bool _isImageViewReady = true;
        private ProgressBar _progressBar;

        public NewDocumentImageView(Context context) : base(context) { Init(context); }

        public NewDocumentImageView(Context context, IAttributeSet attrs) : base(context, attrs) { Init(context); }

        private void Init(Context context)
        {
            ImageView = new NewDocumentImageScrollView(context) { LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent) };
            ImageView.Container.ImageChanged += ImageViewOnImageChanged;
            AddViewInLayout(ImageView, 0, ImageView.LayoutParameters);
            _progressBar = new ProgressBar(context, null, Android.Resource.Attribute.ProgressBarStyleLarge) { LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent) };
            // Both children are inserted at index 0, so the spinner ends up first in child order;
            // OnLayout makes only one of them visible at a time.
            AddViewInLayout(_progressBar, 0, _progressBar.LayoutParameters);
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing && ImageView != null)
            {
                // Unsubscribing keeps the container's event from holding a reference to this view
                // after it is disposed.
                ImageView.Container.ImageChanged -= ImageViewOnImageChanged;
            }
            base.Dispose(disposing);
        }

        public bool ShouldDispose
        {
            get { return ImageView.ShouldDispose; }
            set { ImageView.ShouldDispose = value; }
        }

        public NewDocumentImage Image
        {
            get { return ImageView.Image; }
            set { ImageView.Image = value; }
        }

        public new ImageOrientation Orientation
        {
            get { return ImageView.Orientation; }
            set { ImageView.Orientation = value; }
        }

        public ImageProcessingOption ProcessingOption
        {
            get { return ImageView.ProcessingOption; }
            set { ImageView.ProcessingOption = value; }
        }

        public ICommand SingleTapCommand
        {
            get { return ImageView.SingleTapCommand; }
            set { ImageView.SingleTapCommand = value; }
        }

        public ICommand SelectSignatureCommand
        {
            get { return ImageView.SelectSignatureCommand; }
            set { ImageView.SelectSignatureCommand = value; }
        }

        public bool ShouldShowCroppingArea
        {
            get { return ImageView.ShouldShowCroppingArea; }
            set { ImageView.ShouldShowCroppingArea = value; }
        }

        public bool ShouldShowGrid
        {
            get { return ImageView.ShouldShowGrid; }
            set { ImageView.ShouldShowGrid = value; }
        }

        public new NewDocumentImageScrollView ImageView { get; private set; }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            if(_isImageViewReady)
            {
                ImageView.Visibility = ViewStates.Visible;
                _progressBar.Visibility = ViewStates.Gone;

                // The image view fills this view completely, from (0,0) to the full width and
                // height.
                ImageView.Measure(Width, Height);
                ImageView.Layout(0, 0, Width, Height);
            }
            else
            {
                _progressBar.Visibility = ViewStates.Visible;
                ImageView.Visibility = ViewStates.Gone;
                // Measuring with zero specs lets the spinner take its natural size, which is then
                // centred: with Width 1080 and a measured width of 96, left is (1080-96)/2 = 492
                // and right is (1080+96)/2 = 588.
                _progressBar.Measure(0, 0);
                _progressBar.Layout((Width - _progressBar.MeasuredWidth) / 2, (Height - _progressBar.MeasuredHeight) / 2,
                    (Width + _progressBar.MeasuredWidth) / 2, (Height + _progressBar.MeasuredHeight) / 2);
            }
        }

        private void ImageViewOnImageChanged(bool isReady)
        {
            // The flag change is marshalled through the Activity's UI thread; if Context is not an
            // Activity, the event is ignored and the current state stays.
            var activity = Context as Android.App.Activity;
            if (activity != null)
            {
                activity.RunOnUiThread(() =>
                {
                    _isImageViewReady = isReady;
                    this.Invalidate();
                    // Invalidating and requesting layout makes OnLayout run again with the new
                    // flag and switch the visible child.
                    this.RequestLayout();
                });
            }
        }
    }
}
