/*
 * Shows the view model's ImageBytes as a bitmap and lets the view model ask for an image to be
 * picked. OnViewModelSet subscribes to property changes and installs the picker callback; each
 * ImageBytes change redraws the image; OnDestroy removes the subscription. A pick stores the
 * caller's callback, opens a system chooser, then copies the chosen content into the file cache in
 * OnActivityResult and passes the cached path back.
 */
using System;
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Util;
using Android.Graphics;
using Obnevio.Mobile.Core.ViewModel.Metadata;
using Obnevio.Mobile.Droid.View.Base;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System.ComponentModel;

namespace Obnevio.Mobile.Droid.View.Metadata
{
    public class SignDocumentView : BaseFragment<SignDocumentViewModel>
    {
        #region Field

        /// <summary>
        /// Stays null until OnCreateView, so ReloadImage called earlier through a property change
        /// returns without drawing.
        /// </summary>
        private ImageView _imageView;

        /// <summary>
        /// Holds the view model's callback through the chooser round trip. It is not cleared after
        /// use.
        /// </summary>
        private Action<string> _pendingPickPhotoAction;
        /// <summary>
        /// Request code that OnActivityResult matches to tell chooser results apart.
        /// </summary>
        private const int FileChooserCode = 0;

        #endregion

        #region Function

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.sign_document_view, null);

            this._imageView = view.FindViewById<ImageView>(Resource.Id.imageView);

            // Scales both axes by whatever Setup.ConvertDpToPixel returns for 1.
            this._imageView.ScaleX = Setup.ConvertDpToPixel(1);
            this._imageView.ScaleY = Setup.ConvertDpToPixel(1);

            // Shows any image the view model already holds when the view is created.
            this.ReloadImage();

            return view;
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            if (this.ViewModel == null)
            {
                return;
            }

            this.ViewModel.PropertyChanged += this.OnViewModelPropertyChanged;

            this.ViewModel.PickSinglePhoto = this.PickSinglePhoto;
        }

        public override void OnDestroy()
        {
            if (this.ViewModel != null)
            {
                this.ViewModel.PropertyChanged -= this.OnViewModelPropertyChanged;
            }

            base.OnDestroy();
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only ImageBytes changes redraw; other properties are ignored.
            if (e.PropertyName != "ImageBytes")
            {
                return;
            }

            this.ReloadImage();
        }

        private void ReloadImage()
        {
            if (this.ViewModel == null || this._imageView == null)
            {
                return;
            }

            Byte[] bitmapData = this.ViewModel.ImageBytes;

            // Null or empty data clears the image instead of decoding.
            if (bitmapData == null || bitmapData.Length == 0)
            {
                this._imageView.SetImageBitmap(null);
                return;
            }

            // DecodeByteArray returns null for data it cannot decode, which also leaves the view
            // empty.
            this._imageView.SetImageBitmap(BitmapFactory.DecodeByteArray(bitmapData, 0, bitmapData.Length));
        }

        private void PickSinglePhoto(Action<string> action)
        {
            this._pendingPickPhotoAction = action;

            var intent = new Intent(Intent.ActionGetContent);
            intent.SetType("image/*");
            intent.AddCategory(Intent.CategoryOpenable);

            this.StartActivityForResult(Intent.CreateChooser(intent, ""), FileChooserCode);
        }

        public async override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            // -1 is Result.Ok, so a cancelled chooser or another request code skips the copy.
            if (requestCode == FileChooserCode & resultCode == -1)
            {
                if (this._pendingPickPhotoAction != null)
                {
                    var selectedImage = data.Data;
                    // The file name is derived from the content URI string.
                    string imageName = Mvx.IoCProvider.Resolve<IAbsoluteFileStore>().GetFileName(selectedImage.ToString());

                    using (var inputStream = Application.Context.ContentResolver.OpenInputStream(selectedImage))
                    {
                        // The cache key comes from the current time's ticks.
                        FileCacheRequest fileCacheRequest = new FileCacheRequest(-1, FileCacheType.Document, DateTime.Now.Ticks.ToString());

                        // inputStream.CopyTo is passed as the writer, so the cache manager hands
                        // it the destination stream to fill.
                        var result = await Mvx.IoCProvider.Resolve<IFileCacheManager>().StoreFileWithStreamAsync(
                            fileCacheRequest,
                            inputStream.CopyTo,
                            imageName);

                        var path = result.Path;

                        // The callback runs with the cached path while the source stream is still
                        // open.
                        this._pendingPickPhotoAction(path);
                    }
                }
            }

            // The base call runs for every result, after any copy has been awaited.
            base.OnActivityResult(requestCode, resultCode, data);
        }

        #endregion Function
    }
}
