/*
 * Takes finished images from an ImageReader and hands their bytes to OnPictureDataReady
 * subscribers. OnImageAvailable takes the newest image and posts an ImageSaver to the owner's
 * background handler. There the first plane is copied into a byte array and passed to the
 * handlers, and then the image is closed.
 */
using Android.Graphics;
using Android.Media;
using Android.OS;
using Java.Nio;
using System;

namespace Obnevio.Mobile.Droid.View.Upload
{
    public class ImageAvailableListener : Java.Lang.Object, ImageReader.IOnImageAvailableListener, Java.Interop.IJavaPeerable, IDisposable
    {
        protected readonly Camera2Fragment owner;

        public ImageAvailableListener(Camera2Fragment fragment)
        {
            if (fragment == null)
                throw new ArgumentNullException("fragment");
            this.owner = fragment;
        }

        public event EventHandler<byte[]> OnPictureDataReady;

        public void OnImageAvailable(ImageReader reader)
        {
            Image image = reader.AcquireLatestImage();
            // The subscribers are captured when posting, so handlers added later miss this image.
            owner.mBackgroundHandler?.Post(new ImageAvailableListener.ImageSaver(image, this.OnPictureDataReady));
        }

        protected class ImageSaver : Java.Lang.Object, Java.Lang.IRunnable, Java.Interop.IJavaPeerable, IDisposable
        {
            private Image mImage;

            private event EventHandler<byte[]> OnPictureDataReady;

            public ImageSaver(Image image, EventHandler<byte[]> handler)
            {
                if (image == null)
                    throw new ArgumentNullException("image");
                this.mImage = image;
                this.OnPictureDataReady = handler;
            }

            public void Run()
            {
                // Only the first plane is copied; Remaining gives its byte count.
                ByteBuffer buffer = this.mImage.GetPlanes()[0].Buffer;
                byte[] bytes = new byte[buffer.Remaining()];
                buffer.Get(bytes);
                this.OnPictureDataReady?.Invoke(this, bytes);
                // The image is closed only after all handlers have returned, since they run
                // synchronously on the background thread.
                this.mImage.Close();
            }
        }
    }
}
