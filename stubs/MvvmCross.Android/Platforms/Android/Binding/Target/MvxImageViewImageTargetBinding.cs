// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Binding.Target.MvxImageViewImageTargetBinding (namespace MvvmCross.Platforms.Android.Binding.Target).
using System;
using System.IO;
using Android.Graphics;
using Android.Widget;

namespace MvvmCross.Platforms.Android.Binding.Target
{
    /// <summary>
    /// Shows the image a path names: "res:name" a drawable of the app, a path of an existing
    /// file that file, anything else an asset. An empty path clears the image.
    /// </summary>
    public class MvxImageViewImageTargetBinding : MvxBaseImageViewTargetBinding
    {
        public MvxImageViewImageTargetBinding(ImageView imageView)
            : base(imageView)
        {
        }

        public override Type TargetType => typeof(string);

        protected override bool GetBitmap(object value, out Bitmap bitmap)
        {
            bitmap = null;
            var path = value as string;
            if (string.IsNullOrEmpty(path))
            {
                return true;
            }
            var context = ImageView?.Context;
            if (path.StartsWith("res:", StringComparison.Ordinal))
            {
                var id = context?.Resources.GetIdentifier(path.Substring(4), "drawable", context.PackageName) ?? 0;
                bitmap = id == 0 ? null : BitmapFactory.DecodeResource(context.Resources, id);
                return true;
            }
            if (File.Exists(path))
            {
                bitmap = BitmapFactory.DecodeFile(path);
                return true;
            }
            if (context != null)
            {
                using (var stream = context.Assets.Open(path))
                {
                    bitmap = BitmapFactory.DecodeStream(stream);
                }
            }
            return true;
        }
    }
}
