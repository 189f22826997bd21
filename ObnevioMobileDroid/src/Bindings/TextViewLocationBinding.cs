/*
 * Reads a text file from the app's file store and shows its whole content in a TextView, one way.
 * IAbsoluteFileStore resolves the bound path to a native path, which is parsed as a URI and opened
 * through the ContentResolver.
 */
using Android.Graphics;
using Android.Widget;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using System;
using System.IO;

namespace Obnevio.Mobile.Droid.Bindings
{
    public class TextViewLocationBinding : MvxAndroidTargetBinding
    {
        private string _currentValue;
        public TextViewLocationBinding(TextView view) : base(view)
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
            // The same path bound again is skipped. The value is stored before reading, so a
            // failed read is not retried until the path changes.
            if (_currentValue != localPath)
            {
                _currentValue = localPath;

                // Null or blank paths leave the existing text in place.
                if (!string.IsNullOrWhiteSpace(localPath))
                {
                    var textPath = Mvx.IoCProvider.Resolve<IAbsoluteFileStore>().NativePath(localPath);
                    try
                    {
                        // The using statements dispose both the stream and the reader once the
                        // text has been read, including when reading throws.
                        using (Stream fileInputStream = Android.App.Application.Context.ContentResolver.OpenInputStream(Android.Net.Uri.Parse(textPath)))
                        using (StreamReader reader = new StreamReader(fileInputStream))
                        {
                            // ReadToEnd loads the entire file into memory at once.
                            TextView.Text = reader.ReadToEnd();
                        };
                    }
                    catch (Exception)
                    {
                        //skip
                    }
                }
            }
        }
        protected TextView TextView
        {
            get { return (TextView)Target; }
        }
    }
}
