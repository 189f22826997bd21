/*
 * Colors a view's background from a bound bool: true selects the Red color resource and false the
 * Green one.
 */
using System;
using Android.Views;
using MvvmCross.Platforms.Android.Binding.Target;

namespace Obnevio.Mobile.Droid.Bindings
{
	using View = Android.Views.View;
	public class ViewInvalidBinding : MvxAndroidTargetBinding
	{
		public ViewInvalidBinding(object target) : base(target)
		{
		}

		public override Type TargetType
		{
			get { return typeof(bool); }
		}

		protected override void SetValueImpl(object target, object value)
		{
			var valid = (bool)value;
			// The cast throws if the target is not a View.
			var viewTarget = (View)target;
			viewTarget.SetBackgroundResource(valid ? Resource.Color.Red : Resource.Color.Green);
		}
	}
}
