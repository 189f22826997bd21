/*
 * Text view that, when its parent fixes its width, narrows to the width its text needs instead of
 * filling the given space.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
namespace Obnevio.Mobile.Droid.Bindings.Views
{
  /// <summary>
  /// Registers this Java class name, so layouts can refer to the view by it.
  /// </summary>
  [Register("obnevio.mobile.droid.bindings.views.MainInstanceHeaderTextView")]
  public class MainInstanceHeaderTextView : TextView
  {
    public MainInstanceHeaderTextView(Context context) : base(context)
    {
    }

    public MainInstanceHeaderTextView(Context context, IAttributeSet attrs) : base(context, attrs)
    {
    }

    public MainInstanceHeaderTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context,
      attrs, defStyleAttr)
    {
    }

    public MainInstanceHeaderTextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(
      context, attrs, defStyleAttr, defStyleRes)
    {
    }

    protected MainInstanceHeaderTextView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(
      javaReference, transfer)
    {
    }

    protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
    {
      base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

      // Other width modes keep the base measurement.
      int widthSize = MeasureSpec.GetSize(widthMeasureSpec);

      if (MeasureSpec.GetMode(widthMeasureSpec) == MeasureSpecMode.Exactly)
      {
        // Measure without a width constraint to find the width the text needs
        base.OnMeasure(0, heightMeasureSpec);

        // Then limit the width to the smaller of the needed and the available width
        int width = MeasureSpec.MakeMeasureSpec(Math.Min(MeasuredWidth, widthSize), MeasureSpecMode.Exactly);
        // Example: given exactly 400 pixels, text needing 250 measures 250 wide, while text
        // needing 600 stays at 400.
        base.OnMeasure(width, heightMeasureSpec);
      }
    }

    protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
    {
      // If the parent still lays the view out wider than measured, the view narrows its own frame
      // to the measured width, keeping its left edge, top and bottom.
      if (Width > MeasuredWidth)
      {
        Layout(left, top, left + Math.Min(Width, MeasuredWidth), bottom);
      }
      else
      {
        base.OnLayout(changed, left, top, right, bottom);
      }
    }
  }
}
