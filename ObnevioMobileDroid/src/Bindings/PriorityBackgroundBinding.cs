/*
 * Colors a view's background by an integer priority. Values 1, 2 and 3 each map to a color
 * resource, and any other number clears the background.
 */
using System;
using Android.Views;
using MvvmCross.Platforms.Android.Binding.Target;
using Android.Graphics;

namespace Obnevio.Mobile.Droid.Bindings
{
	using View = Android.Views.View;
	public class PriorityBackgroundBinding : MvxAndroidTargetBinding
	{
		public PriorityBackgroundBinding(object target) : base(target)
		{
		}

		public override Type TargetType
		{
			get { return typeof(int); }
		}

		protected override void SetValueImpl(object target, object value)
		{
			var view = target as View;

			// A target that is not a View is ignored.
			if (view is null)
			{
				return;
			}

			switch ((int)value)
			{
				case 1:
					view.SetBackgroundResource(Resource.Color.obnevio_orange);
					break;

				case 2:
					view.SetBackgroundResource(Resource.Color.obnevio_gray);
					break;

				case 3:
					view.SetBackgroundResource(Resource.Color.critical_star_pink);
					break;

				// Zero, negatives and numbers above 3 end up here, and the background is set to a
				// transparent color directly rather than to a resource.
				default:
					view.SetBackgroundColor(Color.Transparent);
					break;
			}
		}
	}
}
