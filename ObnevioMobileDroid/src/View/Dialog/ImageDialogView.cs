/*
 * Shows an image dialog that decodes the view model's Base64Content into a bitmap for its image
 * view. A null, empty or whitespace value leaves the image view unset.
 */
using Android.Graphics;
using Android.Widget;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using System;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    public class ImageDialogView : BaseDialogView<ImageDialogViewModel, BaseDialogResult>
    {
        protected override int DialogResource => Resource.Layout.dialog_image;

        private ImageView _imageView;

        protected override void OnContentViewSet()
        {
            base.OnContentViewSet();

            _imageView = DialogContentView.FindViewById<ImageView>(Resource.Id.imageView1);

            if (!string.IsNullOrWhiteSpace(ViewModel.Base64Content))
            {
                // Convert.FromBase64String throws FormatException on text that is not valid
                // Base64.
                var imageBytes = Convert.FromBase64String(ViewModel.Base64Content);
                Bitmap bitmap = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
                _imageView.SetImageBitmap(bitmap);
            }
        }
    }
}
