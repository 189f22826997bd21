/*
 * Displays an image file named by a path in the app's file store. IAbsoluteFileStore turns the
 * path into a native path, which is parsed as a URI, decoded by BitmapUtil with a 1024 by 768 size
 * request and set on the ImageView.
 */
using Android.Graphics;
using Android.Net;
using Android.Widget;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Droid.Util;
using MvvmCross;
using MvvmCross.Binding;
using MvvmCross.Plugin.File;
using MvvmCross.Platforms.Android.Binding.Target;
using System;

namespace Obnevio.Mobile.Droid.Bindings
{
    public class ImageViewLocationBinding : MvxAndroidTargetBinding
    {
        private string _currentValue;

        public ImageViewLocationBinding(ImageView view) : base(view)
        {
        }

        public override MvxBindingMode DefaultMode { get { return MvxBindingMode.OneWay; } }

        public override Type TargetType
        {
            get { return typeof(string); }
        }

        protected override void SetValueImpl(object target, object value)
        {
            var localPath = (string)value;
            // A repeated value is skipped. The path is recorded before loading, so a load that
            // failed is not retried until a different path arrives.
            if (_currentValue != localPath)
            {
                _currentValue = localPath;

                // Null, empty or whitespace paths change nothing, and the previous bitmap stays
                // shown.
                if (!string.IsNullOrWhiteSpace(localPath))
                {
                    var imagePath = Mvx.IoCProvider.Resolve<IAbsoluteFileStore>().NativePath(localPath);
                    try
                    {
                        // Any exception while parsing or decoding is swallowed, and the view keeps
                        // its old image.
                        ImageView.SetImageBitmap(BitmapUtil.DecodeSampledBitmapFromUri(Android.Net.Uri.Parse(imagePath), 1024, 768));
                    }
                    catch (Exception)
                    {
                        //skip
                    }
                }
            }
        }

        protected ImageView ImageView
        {
            get { return (ImageView)Target; }
        }
    }
}
