/*
 * Signature pad that exposes whether it is empty as IsCleared, and raises ClearedChanged whenever
 * that value flips.
 */
using System;
using Android.Content;
using Android.Util;
using Xamarin.Controls;
using Android.Views;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
  public class EventSignaturePadView : SignaturePadView
  {
    private bool _cleared;

    public event EventHandler ClearedChanged;

    public EventSignaturePadView(Context context) : base(context)
    {

    }

    public EventSignaturePadView(Context context, IAttributeSet attrs) : base(context, attrs)
    {

    }

    public EventSignaturePadView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
    {

    }

    public bool IsCleared
    {
      get { return _cleared; }
      set
      {
        // The event fires only on a real change, so repeated touches in the same state raise
        // nothing.
        if (_cleared != value)
        {
          _cleared = value;
          if (ClearedChanged != null)
          {
            ClearedChanged(this, new EventArgs());
          }
        }
      }
    }

    public override bool OnTouchEvent(MotionEvent e)
    {
      var result = base.OnTouchEvent(e);
      // Read after the base has handled the touch: a visible clear label means strokes are
      // present, so IsCleared becomes false.
      IsCleared = ClearLabel.Visibility != ViewStates.Visible;
      return result;
    }
  }
}
