/*
 * View model for editing one captured photo before upload: rotation, free angle, processing
 * option, caption and page number are written straight onto the wrapped NewDocumentImage, with a
 * property-changed notice so the view can redraw. Each rotation pushes a clone of the image onto a
 * history stack, and RotateReset reads the oldest entry back to restore the starting angle.
 * ReloadImage runs the image through the resolved processing service on the main thread and then
 * bumps a counter the view can watch.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using MvvmCross;
using MvvmCross.Navigation;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Obnevio.Mobile.Core.ViewModel.Upload
{
    public class CameraPictureViewModel : BaseViewModel
    {
        /// <summary>
        /// Resolved from the MvvmCross container when the instance is built, so the service must be
        /// registered before either constructor runs.
        /// </summary>
        private readonly IImageProcessingService _imageProcessingService = Mvx.IoCProvider.Resolve<IImageProcessingService>();
        public NewDocumentImage Image { get; set; }
        public ImageOrientation Orientation => Image.Orientation;
        public ImageProcessingOption ProcessingOption
        {
            get => _processingOption;
            set
            {
                // Stores the option in the backing field and on Image, so the image always carries
                // the choice.
                Image.ProcessingOption = _processingOption = value;
                RaisePropertyChanged(() => ProcessingOption);
            }
        }
        private ImageProcessingOption _processingOption;
        public bool ShouldShowCroppingArea
        {
            get { return _shouldShowCroppingArea; }
            set
            {
                _shouldShowCroppingArea = value;
                RaisePropertyChanged(() => ShouldShowCroppingArea);
            }
        }
        public bool ShouldDispose
        {
            get => Image.ShouldDispose;
            set
            {
                Image.ShouldDispose = value;
                RaisePropertyChanged(() => ShouldDispose);
            }
        }
        /// <summary>
        /// Starts at -1 so that the first finished reload raises the count to 0.
        /// </summary>
        private int _reloadImageCount = -1;
        /// <summary>
        /// Rotation history. Snapshots are only ever pushed, never popped, so the bottom entry
        /// stays the first state recorded.
        /// </summary>
        private Stack<NewDocumentImage> _newDocumentImages = new Stack<NewDocumentImage>();

        public CameraPictureViewModel(NewDocumentImage image)
        {
            Image = image;
            // Copies the image's own option through the setter, which also writes it back onto
            // Image, then records the starting snapshot.
            if (image != null)
                ProcessingOption = image.ProcessingOption;
            if (image != null)
                _newDocumentImages.Push(Image.Clone());
        }

        /// <summary>
        /// Leaves Image unset; it must be assigned before any member that reads it.
        /// </summary>
        public CameraPictureViewModel(IMvxNavigationService navService = null)
            : base(navService) { }

        public void RotateReset()
        {
            // With no history yet, the current state becomes the baseline, so the reset below
            // changes nothing.
            if (_newDocumentImages.Count == 0)
                _newDocumentImages.Push(Image.Clone());

            var newDocImages = _newDocumentImages.ToArray();
            // Stack.ToArray lists the newest entry first, so the last element is the oldest
            // snapshot. Example: the constructor pushes A (Up, 0) and one Rotate pushes B; ToArray
            // gives [B, A], and A's Up and 0 are restored.
            Image.Orientation = newDocImages[newDocImages.Length - 1].Orientation;
            Image.Degrees = newDocImages[newDocImages.Length - 1].Degrees;
            // The reset itself is recorded, so a later reset still goes back to the same oldest
            // entry.
            _newDocumentImages.Push(Image.Clone());
            RaisePropertyChanged(() => Orientation);
        }

        public void Rotate()
        {
            Image.Rotate();
            _newDocumentImages.Push(Image.Clone());
            RaisePropertyChanged(() => Orientation);
        }

        public void RotateLeft()
        {
            Image.RotateLeft();
            _newDocumentImages.Push(Image.Clone());
            RaisePropertyChanged(() => Orientation);
        }

        public void RotateRight()
        {
            // Takes the same path as Rotate, including the snapshot push.
            Rotate();
        }

        public void RotateFlip()
        {
            Image.RotateFlip();
            _newDocumentImages.Push(Image.Clone());
            RaisePropertyChanged(() => Orientation);
        }

        public void RotateFree(double angle)
        {
            // A free angle replaces earlier quarter turns rather than adding to them: orientation
            // goes back to Up and Degrees holds the whole angle.
            Image.Orientation = ImageOrientation.Up;
            Image.Degrees = angle;
            _newDocumentImages.Push(Image.Clone());
            RaisePropertyChanged(() => Orientation);           
        }

        public void ReloadImage()
        {
            // The counter rises only after the processing call completes, so watchers of
            // ReloadImageCount see the finished image.
            InvokeOnMainThread(async () => { await _imageProcessingService.GetProcessedImageAsync(Image); ReloadImageCount++; });
        }

        public int ReloadImageCount
        {
            get { return _reloadImageCount; }
            private set
            {
                _reloadImageCount = value;
                RaisePropertyChanged(() => ReloadImageCount);
            }
        }

        public bool ShouldShowGrid
        {
            get { return _shouldShowGrid; }
            set
            {
                _shouldShowGrid = value;
                RaisePropertyChanged(() => ShouldShowGrid);
            }
        }

        public ICommand SelectSignatureCommand { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }

        public bool ShouldShowLoadingSpinner
        {
            get { return _shouldShowLoadingSpinner; }
            set
            {
                // The value is stored and announced on the main thread, so the getter can return
                // the old value until that runs.
                InvokeOnMainThread(() =>
                {
                    _shouldShowLoadingSpinner = value;
                    RaisePropertyChanged(() => ShouldShowLoadingSpinner);
                });
            }
        }

        public bool ShouldShowImageText
        {
            get => Image.ShouldShowImageText;
            set
            {
                Image.ShouldShowImageText = value;
                RaisePropertyChanged(() => ShouldShowImageText);
            }
        }

        public string ImageText
        {
            get => Image.Text;
            set
            {
                Image.Text = value;
                RaisePropertyChanged(() => ImageText);
            }
        }

        public string ImageNumberText
        {
            // Shows ImageNumber + 1, for example 0 is shown as "1". The setter stores the parsed
            // number less one, so a shown number reads back unchanged, or 0 when the text is not
            // an integer.
            get => (Image.ImageNumber + 1) + string.Empty;
            set
            {
                // Text that is not an integer counts as 1, so ImageNumber becomes 0.
                var success = int.TryParse(value, out int number);
                if (!success)
                    number = 1;
                Image.ImageNumber = number - 1;
                RaisePropertyChanged(() => ImageNumberText);
            }
        }

        private bool _isSelected;
        private bool _shouldShowCroppingArea;
        private bool _shouldShowLoadingSpinner;
        private bool _shouldShowGrid;

        /// <summary>
        /// Puts Image back to Up with 0 degrees without touching the history stack. It returns at
        /// once when Image is null.
        /// </summary>
        private void ResetImageOrientation()
        {
            if (Image is null)
                return;
            Image.Degrees = 0;
            Image.Orientation = ImageOrientation.Up;
        }
    }
}
