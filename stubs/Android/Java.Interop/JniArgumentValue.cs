// Stands in for Java.Interop's JniArgumentValue (one argument of a JNI call).
using System;

namespace Java.Interop
{
    /// <summary>
    /// Every argument is packed into one long here, whereas Java.Interop's struct is an explicitly
    /// laid-out JNI jvalue union.
    /// </summary>
    public struct JniArgumentValue
    {
        readonly long value;

        public JniArgumentValue (bool value) { this.value = value ? 1 : 0; }
        public JniArgumentValue (sbyte value) { this.value = value; }
        public JniArgumentValue (char value) { this.value = value; }
        public JniArgumentValue (short value) { this.value = value; }
        public JniArgumentValue (int value) { this.value = value; }
        public JniArgumentValue (long value) { this.value = value; }
        public JniArgumentValue (float value) { this.value = BitConverter.SingleToInt32Bits (value); }
        public JniArgumentValue (double value) { this.value = BitConverter.DoubleToInt64Bits (value); }
        public JniArgumentValue (IntPtr value) { this.value = value.ToInt64 (); }
        public JniArgumentValue (JniObjectReference value) { this.value = value.Handle.ToInt64 (); }
        public JniArgumentValue (IJavaPeerable value) { this.value = value == null ? 0 : value.PeerReference.Handle.ToInt64 (); }
    }
}
