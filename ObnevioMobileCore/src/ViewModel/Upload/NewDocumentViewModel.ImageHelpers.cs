/*
 * Handles part of a new document's page workflow: it places incoming signatures on the current
 * photo or electronic document page, looks up page indexes, flags pages for disposal and raises
 * collection change notifications. It also decides from a content type string and the platform
 * whether a cloud image can be viewed, processed or signed. It can require device or passcode
 * authentication before offline documents are shown, and it backs out of the screen when that
 * authentication fails or is canceled.
 */
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Offline;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Navigation;
using System;
using System.ComponentModel;
using System.Linq;

namespace Obnevio.Mobile.Core.ViewModel.Upload
{
    /// <summary>
    /// Main View Model controlling photo pages, and doc, edoc, & audio handling
    /// </summary>
    public partial class NewDocumentViewModel : ContentViewModel
    {
        /// <summary>
        /// Passed with an index to CollectionChanged through OnCollectionChanged, so listeners can
        /// update a single slot or reset the whole list.
        /// </summary>
        public enum CollectionChange
        {
            Reset,
            ItemInserted,
            ItemRemoved,
            ItemChanged
        }

        /// <summary>
        /// Values for the current pate of the activity.
        /// </summary>
        public enum Mode
        {
            Normal,
            FullScreen,
            Edit,
            ConvertColor,
            Cropping,
            Signature,
            Hide,
        }

        /// <summary>
        /// Being async void, exceptions here are not returned to the sender. A canceled message or
        /// a null signature list adds nothing. A photo page is handled apart from an electronic
        /// document page.
        /// </summary>
        private async void SignatureUpdatedMessageReceived(SignatureUpdateMessage message)
        {
            if (message.Canceled || message.Signatures == null)
            {
                return;
            }

            // Every signature from this message is added to this one container.
            var signatureContainer = SignatureContainer;
            if (HasImage)
            {
                // Sizes come from the processed image, so placement matches what is displayed
                // rather than the raw file.
                var imagePath = await _imageProcessingService.GetProcessedImagePathAsync(CurrentPage.Image);
                var size = await Mvx.IoCProvider.Resolve<IImageProcessingUtil>().GetImageSizeAsync(imagePath);

                // At 90 or 270 degrees, width and height swap outside Windows. For example,
                // 4000x3000 rotated 90 becomes 4000 high by 3000 wide, and 270 % 180 is also 90.
                if (BaseApp.Platform != PlatformType.Windows &&
                    (int)CurrentPage.Image.Degrees % 180 == 90)
                {
                    size = new Tuple<int, int>(size.Item2, size.Item1);
                }

                // The returned rectangles line up by index with message.Signatures, so the loop's
                // counter selects each signature's rectangle.
                var rectangles = await Signature.GetInitialRectanglesAsync(
                    message.Signatures,
                    size.Item1,
                    size.Item2,
                    (int)CurrentPage.Image.Degrees);
                int index = 0;

                foreach (var signature in message.Signatures)
                {
                    signature.PageWidth = size.Item1;
                    signature.PageHeight = size.Item2;

                    // Photo view
                    signature.Rectangle = rectangles[index];
                    // Keeps the rectangle's height-to-width proportion with the signature.
                    signature.HeightWidthRatio = signature.Rectangle.Height / signature.Rectangle.Width;
                    signature.PageNum = CurrentPageNum;
                    index++;

                    // Counter-rotates the signature against the image, so 90 degrees gives 270 and
                    // 0 stays 0. Pages of an electronic document keep their own rotation.
                    if (!HasEdoc)
                    {
                        signature.Rotation = (360 - (int)CurrentPage.Image.Degrees) % 360;
                    }

                    signatureContainer.Signatures.Add(signature);
                }

                // The last added signature becomes the current one, or null when the list is
                // empty.
                CurrentSignature = message.Signatures.LastOrDefault();
            }
            else
            {
                // The page and its size come from the document's own delegates, and rotation 0 is
                // passed because no image rotation applies.
                var page = Edoc.GetCurrentPageFunc();
                var size = Edoc.GetPageSizeFunc(page);
                var rectangles = await Signature.GetInitialRectanglesAsync(
                    message.Signatures,
                    size.Item1,
                    size.Item2,
                    0);
                int index = 0;

                foreach (var signature in message.Signatures)
                {
                    signature.Rectangle = rectangles[index];
                    signature.HeightWidthRatio = signature.Rectangle.Height / signature.Rectangle.Width;
                    signature.PageWidth = size.Item1;
                    signature.PageHeight = size.Item2;
                    // The page number comes from the document delegate rather than CurrentPageNum.
                    signature.PageNum = page;
                    index++;

                    signatureContainer.Signatures.Add(signature);
                }

                CurrentSignature = message.Signatures.LastOrDefault();
            }
        }

        /// <summary>
        /// Returns the index of the given page.
        /// </summary>
        /// <param name="page">Page to get index for.</param>
        protected int GetPageNumber(NewDocumentImageViewModel page)
        {
            // Returns -1 for a missing list or page, the same value IndexOf gives for a page that
            // is not in the list.
            if (_imageViewModels == null || page == null)
            {
                return -1;
            }

            return _imageViewModels.IndexOf(page);
        }

        /// <summary>
        /// Pages are only flagged through ShouldDispose, not disposed here, and null entries are
        /// skipped.
        /// </summary>
        private void DisposeAllImages()
        {
            if (Pages == null)
            {
                return;
            }

            foreach (var page in Pages)
            {
                if (page != null)
                {
                    page.ShouldDispose = true;
                }
            }
        }

        /// <summary>
        /// Invokes the CollectionChanged event.
        /// </summary>
        /// <param name="collectionChange">The collection change that occurred.</param>
        /// <param name="index">The index that the collection was changed at.</param>
        protected virtual void OnCollectionChanged(CollectionChange collectionChange, uint index)
        {
            // The null-conditional call lets this run with no subscribers.
            CollectionChanged?.Invoke(collectionChange, index);
        }

        /// <summary>
        /// Determines if the cloud image pages of a document can be viewed.
        /// </summary>
        private bool CanImageBeViewed(string type)
        {
            // Matching is by substring after trimming and lowercasing. For example, "image/tiff"
            // is rejected on Android but accepted on iOS and Windows, and any other platform gets
            // false.
            if (string.IsNullOrWhiteSpace(type))
            {
                return false;
            }

            type = type.Trim().ToLowerInvariant();

            if (!type.Contains("image"))
            {
                return false;
            }

            switch (BaseApp.Platform)
            {
                case PlatformType.Android:
                    return !type.Contains("tiff");
                case PlatformType.iOS:
                case PlatformType.Windows:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Determines if a cloud image's pages can be processed by the app.
        /// </summary>
        private bool CanImageBeProcessed(string type)
        {
            // Compared with viewing, GIF is rejected everywhere and BMP on iOS only, so
            // "image/bmp" can be processed on Android and Windows.
            if (string.IsNullOrWhiteSpace(type))
            {
                return false;
            }

            type = type.Trim().ToLowerInvariant();

            if (!type.Contains("image"))
            {
                return false;
            }

            switch (BaseApp.Platform)
            {
                case PlatformType.Android:
                    return !type.Contains("gif") && !type.Contains("tiff");
                case PlatformType.iOS:
                    return !type.Contains("bmp") && !type.Contains("gif") && !type.Contains("tiff");
                case PlatformType.Windows:
                    return !type.Contains("gif") && !type.Contains("tiff");
            }

            return false;
        }

        /// <summary>
        /// Determines if the cloud image's pages can be signed.
        /// </summary>
        private bool CanImageBeSigned(string type)
        {
            // Uses the same platform rules as CanImageBeViewed.
            if (string.IsNullOrWhiteSpace(type))
            {
                return false;
            }

            type = type.Trim().ToLowerInvariant();

            if (!type.Contains("image"))
            {
                return false;
            }

            switch (BaseApp.Platform)
            {
                case PlatformType.Android:
                    return !type.Contains("tiff");
                case PlatformType.iOS:
                case PlatformType.Windows:
                    return true;
            }

            return false;
        }

        public void EnsureAuthenticated()
        {
            // Authentication is needed only when the user is not logged in and has a passcode
            // enabled. It also needs either no offline authentication yet, or a request that came
            // from a search result, which asks again even after earlier success.
            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedIn
                    && Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UsePasscode
                    && (!Mvx.IoCProvider.Resolve<IOfflineManager>().Authenticated
                    || Request.IsFromSearchResult))
            {
                // The lambdas passed in turn mark offline access as authenticated, start the
                // passcode dialog, show any error and then go back, or just go back.
                Mvx.IoCProvider.Resolve<ISecurityUtil>().DeviceAuthentication(
                        Strings.UI_ACCESS_OFFLINE_DOCUMENTS,
                        () => Mvx.IoCProvider.Resolve<IOfflineManager>().Authenticated = true,
                        () => RunPasscodeAuthentication(),
                        error =>
                        {
                            if (error != null)
                            {
                                ShowError(error, _ => Back());
                            }
                            else
                            {
                                Back();
                            }
                        },
                        () => Back());
            }
        }

        /// <summary>
        /// If the device cannot have authenticated, but the user chose to have a passcode (rather than a "device" authentication),
        /// run a passcode authentication instead
        /// </summary>
        private void RunPasscodeAuthentication()
        {
            // Any result that is not canceled marks offline access authenticated, and a cancel
            // leaves the screen.
            DialogViewPresenter.ShowDialog<PasscodeDialogResult>(
                new PasscodeDialogViewModel(PasscodeDialogStyle.Authentication),
                result =>
                {
                    if (!result.IsCanceled)
                    {
                        Mvx.IoCProvider.Resolve<IOfflineManager>().Authenticated = true;
                    }
                    else
                    {
                        Back();
                    }
                });
        }

        /// <summary>
        /// Exposes a NewDocumentImage through IHasGeoLocation. The constructor stores only the
        /// image, so the coordinates stay 0 and Description stays null until set.
        /// </summary>
        private class NewDocumentImageLocationWrapper : IHasGeoLocation
        {
            public double Latitude { get; set; }

            public double Longtitude { get; set; }

            public string Description { get; set; }

            public NewDocumentImage Image { get; set; }

            public NewDocumentImageLocationWrapper(NewDocumentImage image)
            {
                Image = image;
            }
        }
    }
}
