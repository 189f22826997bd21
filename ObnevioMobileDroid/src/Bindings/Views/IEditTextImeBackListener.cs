/*
 * Callback taking an EditText and its text on an IME back event.
 */
using Android.Widget;

#pragma warning disable 1591

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    public interface IEditTextImeBackListener
    {
        void OnImeBack(EditText ctrl, string text);
    }
}
