/*
 * Maps a status string from the view model, bound one way, to one of several indicator drawables
 * on an ImageView.
 */
using System;
using Android.Views;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.Target;

namespace Obnevio.Mobile.Droid.Bindings
{
	using View = Android.Views.View;
	public class ImageViewHistoryStatusBinding : MvxAndroidTargetBinding
	{
		public ImageViewHistoryStatusBinding(View view) : base(view)
		{
		}

		public override MvvmCross.Binding.MvxBindingMode DefaultMode => MvvmCross.Binding.MvxBindingMode.OneWay;
		public override Type TargetType => typeof(string);

		protected override void SetValueImpl(object target, object value)
		{
			// The constructor accepts any View, but this cast requires the target to be an
			// ImageView.
			var imgView = (ImageView)target;
			// Matching is exact and case-sensitive. Both "cancelled" and "complete" have their own
			// case, with "cancelled" using the not-completed icon.
			switch ((string)value)
			{
				case "inprogress":
					imgView.SetImageResource(Resource.Drawable.bindicator_inprogress);
					break;

				case "suspended":
					imgView.SetImageResource(Resource.Drawable.bindicator_suspended);
					break;

				case "cancelled":
					imgView.SetImageResource(Resource.Drawable.bindicator_notcompleted);
					break;
				case "complete":
					imgView.SetImageResource(Resource.Drawable.bindicator_completed);
					break;
				case "interrupted":
					imgView.SetImageResource(Resource.Drawable.bindicator_interrupted);
					break;

				// Null and any unlisted string, such as "Complete" with a capital C, fall back to
				// the default indicator.
				default:
					imgView.SetImageResource(Resource.Drawable.bindicator_default);
					break;
			}
		}
	}
}
