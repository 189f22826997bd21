/*
 * Sets a TextView's typeface from a signature font name bound one way. Four known names load the
 * matching font file from the app assets through FontUtil, and any other value restores the
 * default typeface.
 */
using System;
using Android.Widget;
using Android.Graphics;
using MvvmCross.Platforms.Android.Binding.Target;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Droid.Util;

namespace Obnevio.Mobile.Droid.Bindings
{
	public class TextViewTypefaceBinding : MvxAndroidTargetBinding
	{
		public TextViewTypefaceBinding(TextView view) : base(view) { }

		public override MvvmCross.Binding.MvxBindingMode DefaultMode => MvvmCross.Binding.MvxBindingMode.OneWay;
		public override Type TargetType => typeof(string);

		protected override void SetValueImpl(object target, object value)
		{
			// The as-cast yields null if Target is not a TextView.
			var textView = Target as TextView;

			// Null and non-string values match no case. Names must match exactly, including case.
			switch (value as string)
			{
				case "AlexBrush":
					// Each bound value creates a new Typeface from the asset file.
					textView.Typeface = Typeface.CreateFromAsset(textView.Context.Assets, FontUtil.GetFontAssetPath(SignatureFont.AlexBrush));
					break;

				case "Dashley":
					textView.Typeface = Typeface.CreateFromAsset(textView.Context.Assets, FontUtil.GetFontAssetPath(SignatureFont.Dashley));
					break;

				case "Graziano":
					textView.Typeface = Typeface.CreateFromAsset(textView.Context.Assets, FontUtil.GetFontAssetPath(SignatureFont.Graziano));
					break;

				case "Kristi":
					textView.Typeface = Typeface.CreateFromAsset(textView.Context.Assets, FontUtil.GetFontAssetPath(SignatureFont.Kristi));
					break;

				default:
					// Resets to the system default, so clearing the name undoes an earlier custom
					// font.
					textView.Typeface = Typeface.Default;
					break;
			}
		}
	}
}
