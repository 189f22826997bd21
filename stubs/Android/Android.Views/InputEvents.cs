// Stands in for Mono.Android's Android.Views input events: MotionEvent, MotionEventActions,
// KeyEvent, KeyEventActions and Keycode (touches and key presses, made by the code itself here).
using System;
using Android.Runtime;

namespace Android.Views
{
    [Flags]
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        Outside = 4,
        PointerDown = 5,
        PointerUp = 6,
        HoverMove = 7,
        Scroll = 8,
        HoverEnter = 9,
        HoverExit = 10,
        Mask = 255,
        PointerIndexMask = 65280,
        PointerIndexShift = 8,
    }

    [Register ("android/view/InputEvent", DoNotGenerateAcw = true)]
    public abstract class InputEvent : Java.Lang.Object
    {
        public virtual long EventTime { get; protected set; }
        public int DeviceId => 0;
    }

    [Register ("android/view/MotionEvent", DoNotGenerateAcw = true)]
    public sealed class MotionEvent : InputEvent, Android.OS.IParcelable
    {
        float x, y;

        MotionEvent ()
        {
        }

        public MotionEventActions Action { get; private set; }
        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
        public int ActionIndex => ((int) Action & (int) MotionEventActions.PointerIndexMask) >> 8;
        public long DownTime { get; private set; }
        /// <summary>
        /// Every event has one pointer with id 0, pressure 1 and no history, so the index overloads
        /// of GetX and GetY ignore the index; Android events can carry several pointers and batched
        /// history.
        /// </summary>
        public int PointerCount => 1;
        public float RawX => x;
        public float RawY => y;
        public float GetX () => x;
        public float GetY () => y;
        public float GetX (int pointerIndex) => x;
        public float GetY (int pointerIndex) => y;
        public int GetPointerId (int pointerIndex) => 0;
        public int FindPointerIndex (int pointerId) => pointerId == 0 ? 0 : -1;
        public float GetPressure () => 1f;
        public int HistorySize => 0;
        public void SetLocation (float x, float y) { this.x = x; this.y = y; }
        public void OffsetLocation (float deltaX, float deltaY) { x += deltaX; y += deltaY; }
        /// <summary>
        /// Does nothing; in Android, Recycle hands the event back to a pool, so it must not be used
        /// afterwards.
        /// </summary>
        public void Recycle () { }

        public static MotionEvent Obtain (long downTime, long eventTime, [GeneratedEnum] MotionEventActions action, float x, float y, int metaState)
        {
            return new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, x = x, y = y };
        }

        public static MotionEvent Obtain (MotionEvent other)
        {
            return new MotionEvent { DownTime = other.DownTime, EventTime = other.EventTime, Action = other.Action, x = other.x, y = other.y };
        }
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
        Multiple = 2,
    }

    [Register ("android/view/KeyEvent", DoNotGenerateAcw = true)]
    public class KeyEvent : InputEvent, Android.OS.IParcelable
    {
        public KeyEvent ([GeneratedEnum] KeyEventActions action, [GeneratedEnum] Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEvent (long downTime, long eventTime, [GeneratedEnum] KeyEventActions action, [GeneratedEnum] Keycode code, int repeat)
            : this (action, code)
        {
            DownTime = downTime;
            EventTime = eventTime;
            RepeatCount = repeat;
        }

        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
        public long DownTime { get; }
        public int RepeatCount { get; }
        public int MetaState => 0;
        public int UnicodeChar {
            get {
                if (KeyCode >= Keycode.Num0 && KeyCode <= Keycode.Num9)
                    return '0' + (KeyCode - Keycode.Num0);
                if (KeyCode >= Keycode.A && KeyCode <= Keycode.Z)
                    return 'a' + (KeyCode - Keycode.A);
                // Only digits, letters and Space give a character, and letters are always
                // lowercase since Shift never counts; other keys give 0 where Android's key map
                // also gives punctuation such as Comma and Period.
                return KeyCode == Keycode.Space ? ' ' : 0;
            }
        }
        public char DisplayLabel => (char) char.ToUpperInvariant ((char) UnicodeChar);
        public bool IsShiftPressed => false;
        public bool IsCtrlPressed => false;
        public bool IsAltPressed => false;
        public bool IsLongPress => false;
        public bool IsCanceled => false;
        public bool IsTracking { get; private set; }
        public void StartTracking () => IsTracking = true;
    }

    public enum Keycode
    {
        Unknown = 0,
        SoftLeft = 1,
        SoftRight = 2,
        Home = 3,
        Back = 4,
        Call = 5,
        Endcall = 6,
        Num0 = 7,
        Num1 = 8,
        Num2 = 9,
        Num3 = 10,
        Num4 = 11,
        Num5 = 12,
        Num6 = 13,
        Num7 = 14,
        Num8 = 15,
        Num9 = 16,
        Star = 17,
        Pound = 18,
        DpadUp = 19,
        DpadDown = 20,
        DpadLeft = 21,
        DpadRight = 22,
        DpadCenter = 23,
        VolumeUp = 24,
        VolumeDown = 25,
        Power = 26,
        Camera = 27,
        Clear = 28,
        A = 29,
        Z = 54,
        Comma = 55,
        Period = 56,
        Tab = 61,
        Space = 62,
        Enter = 66,
        Del = 67,
        Minus = 69,
        Menu = 82,
        Search = 84,
        Escape = 111,
        ForwardDel = 112,
        NumpadEnter = 160,
    }
}
