/*
 * Sets the target view's Enabled flag from a bound bool. Changes flow one-way from the source to
 * the view, and Target is cast to View on each call.
 */
using System;
using Android.Graphics;
using Android.Views;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;

namespace Obnevio.Mobile.Droid.Bindings
{
	using View = Android.Views.View;
	/// <summary>
	/// Only toggles Enabled. Unlike the read-only binding, clickability and background are left
	/// unchanged.
	/// </summary>
	public class ViewEnableBinding : MvxAndroidTargetBinding
	{
		private bool _currentValue;

        public ViewEnableBinding(View view) : base(view)
        {
        }

        public override MvxBindingMode DefaultMode { get { return MvxBindingMode.OneWay; } }

        public override Type TargetType
		{
			get { return typeof(bool); }
		}

		protected override void SetValueImpl(object target, object value)
		{
			_currentValue = (bool)value;
            // Nothing here checks for null. A null value throws when it is unboxed, and a missing
            // target throws on this assignment.
            ItemView.Enabled = _currentValue;
		}

		protected View ItemView
		{
			get { return (View)Target; }
		}
	}
}
