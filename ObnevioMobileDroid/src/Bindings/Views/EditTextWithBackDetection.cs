/*
 * Text box that calls a registered listener, with itself and its current text, when Back is
 * released before the soft keyboard handles it, then passes the key on as usual.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Keycode = Android.Views.Keycode;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
  public class EditTextWithBackDetection : EditText
  {
    private IEditTextImeBackListener _mOnImeBack;

    public EditTextWithBackDetection(Context context)
      : base(context)
    {
    }

    public EditTextWithBackDetection(Context context, IAttributeSet attrs)
      : base(context, attrs)
    {
    }

    public EditTextWithBackDetection(Context context, IAttributeSet attrs, int defStyle)
      : base(context, attrs, defStyle)
    {
    }

    public override bool OnKeyPreIme(Keycode keyCode, KeyEvent e)
    {
      if (e.KeyCode == Keycode.Back && e.Action == KeyEventActions.Up)
      {
        // Only the key release notifies, so one press reports once; with no listener, the key
        // passes straight through.
        if (_mOnImeBack != null) _mOnImeBack.OnImeBack(this, Text);
      }

      return DispatchKeyEvent(e);
    }

    public void SetOnEditTextImeBackListener(IEditTextImeBackListener listener)
    {
      // Replaces any earlier listener; null stops the notifications.
      _mOnImeBack = listener;
    }
  }
}
