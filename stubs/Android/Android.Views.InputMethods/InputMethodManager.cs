// Stands in for Mono.Android's Android.Views.InputMethods: InputMethodManager, EditorInfo,
// IInputConnection, ImeAction, ShowFlags, HideSoftInputFlags, ShowSoftInputFlags (the on-screen
// keyboard). Plain: the keyboard is shown or hidden only in name.
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Views.InputMethods
{
    [Flags]
    public enum ImeAction
    {
        ImeNull = 0,
        Unspecified = 0,
        None = 1,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6,
        Previous = 7,
        ImeMaskAction = 255,
        ImeFlagNoExtractUi = 268435456,
        ImeFlagNoFullscreen = 33554432,
    }

    [Flags]
    public enum ShowFlags
    {
        Implicit = 1,
        Forced = 2,
    }

    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2,
    }

    [Flags]
    public enum ShowSoftInputFlags
    {
        None = 0,
        Implicit = 1,
        Forced = 2,
    }

    [Register ("android/view/inputmethod/InputConnection", "", "Android.Views.InputMethods.IInputConnectionInvoker")]
    public interface IInputConnection : IJavaObject
    {
    }

    [Register ("android/view/inputmethod/EditorInfo", DoNotGenerateAcw = true)]
    public class EditorInfo : Java.Lang.Object
    {
        public ImeAction ImeOptions { get; set; }
        public Android.Text.InputTypes InputType { get; set; }
    }

    [Register ("android/view/inputmethod/InputMethodManager", DoNotGenerateAcw = true)]
    public sealed class InputMethodManager : Java.Lang.Object
    {
        internal InputMethodManager ()
        {
        }

        /// <summary>
        /// One flag stands for the keyboard: showing sets it, hiding clears it and returns its old
        /// value, and toggling flips it; unlike Android, all flags and window tokens are ignored.
        /// </summary>
        public bool IsAcceptingText { get; private set; }
        public bool IsActive () => IsAcceptingText;
        public bool IsActive (View view) => IsAcceptingText && view != null && view.IsFocused;

        public bool ShowSoftInput (View view, ShowFlags flags) { IsAcceptingText = true; return true; }
        public bool HideSoftInputFromWindow (IBinder windowToken, HideSoftInputFlags flags) { bool wasShown = IsAcceptingText; IsAcceptingText = false; return wasShown; }
        public bool HideSoftInputFromWindow (IBinder windowToken, int flags) => HideSoftInputFromWindow (windowToken, (HideSoftInputFlags) flags);
        public void ToggleSoftInput (ShowFlags showFlags, HideSoftInputFlags hideFlags) => IsAcceptingText = !IsAcceptingText;
        public void ToggleSoftInput (int showFlags, int hideFlags) => IsAcceptingText = !IsAcceptingText;
        public void ToggleSoftInputFromWindow (IBinder windowToken, ShowFlags showFlags, HideSoftInputFlags hideFlags) => IsAcceptingText = !IsAcceptingText;
        public void RestartInput (View view) { }
        public void ShowInputMethodPicker () { }
    }
}
