// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Binding.Target.MvxBaseImageViewTargetBinding (namespace MvvmCross.Platforms.Android.Binding.Target).
using System;
using Android.Graphics;
using Android.Widget;
using MvvmCross.Logging;

namespace MvvmCross.Platforms.Android.Binding.Target
{
    /// <summary>
    /// An image-view binding: GetBitmap turns the bound value into a bitmap, which the image view
    /// then shows (a false result leaves the image as it is).
    /// </summary>
    public abstract class MvxBaseImageViewTargetBinding : MvxAndroidTargetBinding
    {
        protected MvxBaseImageViewTargetBinding(ImageView imageView)
            : base(imageView)
        {
        }

        protected ImageView ImageView => Target as ImageView;

        protected override void SetValueImpl(object target, object value)
        {
            var imageView = (ImageView)target;
            try
            {
                if (!GetBitmap(value, out var bitmap))
                {
                    return;
                }
                SetImageBitmap(imageView, bitmap);
            }
            catch (Exception exception)
            {
                MvxLog.Instance.ErrorException("Setting an image binding failed", exception);
            }
        }

        protected virtual void SetImageBitmap(ImageView imageView, Bitmap bitmap)
        {
            imageView.SetImageBitmap(bitmap);
        }

        protected abstract bool GetBitmap(object value, out Bitmap bitmap);
    }
}
