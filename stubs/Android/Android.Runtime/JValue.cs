// Stands in for Mono.Android's Android.Runtime.JValue (one argument of a JNI call).
using System;

namespace Android.Runtime
{
    public struct JValue
    {
        readonly long value;

        public JValue (bool value) { this.value = value ? 1 : 0; }
        public JValue (sbyte value) { this.value = value; }
        public JValue (char value) { this.value = value; }
        public JValue (short value) { this.value = value; }
        public JValue (int value) { this.value = value; }
        public JValue (long value) { this.value = value; }
        public JValue (float value) { this.value = BitConverter.SingleToInt32Bits (value); }
        public JValue (double value) { this.value = BitConverter.DoubleToInt64Bits (value); }
        public JValue (IntPtr value) { this.value = value.ToInt64 (); }
        public JValue (IJavaObject value) { this.value = value == null ? 0 : value.Handle.ToInt64 (); }
    }
}
