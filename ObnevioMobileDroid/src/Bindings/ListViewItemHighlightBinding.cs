/*
 * Sets a list item's background to gray_600 when the bound bool is true and to gray_200 when it is
 * false.
 */
using System;
using Android.Views;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;

namespace Obnevio.Mobile.Droid.Bindings
{
    using View = Android.Views.View;
    public class ListViewItemHighlightBinding : MvxAndroidTargetBinding
	{
		/// <summary>
		/// Protected so that ThumbnailHighlightBinding can set it from its own SetValueImpl.
		/// </summary>
		protected bool _currentValue;

		public ListViewItemHighlightBinding(View view) : base(view) { }

		protected View ItemView
		{
			get { return (View)Target; }
		}

		public override MvxBindingMode DefaultMode { get { return MvxBindingMode.TwoWay; } }

		public override Type TargetType
		{
			get { return typeof(bool); }
		}

		protected override void SetValueImpl(object target, object value)
		{
			_currentValue = (bool)value;
			SetItemBackground();
		}

		private void SetItemBackground()
		{
			// Skips the update when Target is null.
			if (ItemView != null)
			{
				ItemView.SetBackgroundResource(_currentValue ? Resource.Drawable.gray_600 : Resource.Drawable.gray_200);
			}
		}
	}
}
