/*
 * Autocomplete text box that tells a registered listener when Back is released before the soft
 * keyboard handles it, passing the current text. Setting Threshold to zero lets suggestions filter
 * with no typed text at all.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Keycode = Android.Views.Keycode;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
  public class AutoCompleteTextViewWithBackDetection : AutoCompleteTextView
  {
    private IEditTextImeBackListener _mOnImeBack;
    private bool _filterAnytime;

    public AutoCompleteTextViewWithBackDetection(Context context)
      : base(context)
    {
    }

    public AutoCompleteTextViewWithBackDetection(Context context, IAttributeSet attrs)
      : base(context, attrs)
    {
    }

    public AutoCompleteTextViewWithBackDetection(Context context, IAttributeSet attrs, int defStyle)
      : base(context, attrs, defStyle)
    {
    }

    public override bool OnKeyPreIme(Keycode keyCode, KeyEvent e)
    {
      // Only the key release reports, so one Back press notifies the listener once; the event is
      // then dispatched normally, so the usual Back handling still runs.
      if (e.KeyCode == Keycode.Back && e.Action == KeyEventActions.Up)
      {
        if (_mOnImeBack != null) _mOnImeBack.OnImeBack(this, Text);
      }

      return DispatchKeyEvent(e);
    }

    public void SetOnEditTextImeBackListener(IEditTextImeBackListener listener)
    {
      _mOnImeBack = listener;
    }

    // set AutoCompleteTextView threshold to zero to disable the need to enter chars to filter
    public override int Threshold
    {
      get
      {
        return base.Threshold;
      }
      set
      {
        // The flag is kept here because the base view applies a threshold of 1 for any value of
        // zero or less, so a zero would otherwise be lost.
        _filterAnytime = value == 0;
        base.Threshold = value;
      }
    }

    // see http://stackoverflow.com/questions/6969093/how-to-show-drop-down-list-at-specific-times-in-android
    // if set to zero, filter anytime
    public override bool EnoughToFilter()
    {
      // Returning true lets filtering start even when the text is empty.
      if (_filterAnytime)
      {
        return true;
      }

      return base.EnoughToFilter();
    }
  }
}
