// Stands in for Java.Interop's JniObjectReference and JniObjectReferenceType (a typed JNI reference).
using System;

namespace Java.Interop
{
    public enum JniObjectReferenceType
    {
        Invalid = 0,
        Local = 1,
        Global = 2,
        WeakGlobal = 3,
    }

    public struct JniObjectReference
    {
        public JniObjectReference (IntPtr handle, JniObjectReferenceType type = JniObjectReferenceType.Invalid)
        {
            Handle = handle;
            // A nonzero handle passed with the type Invalid is turned into Local here.
            Type = handle == IntPtr.Zero ? JniObjectReferenceType.Invalid : (type == JniObjectReferenceType.Invalid ? JniObjectReferenceType.Local : type);
        }

        public IntPtr Handle { get; }
        public JniObjectReferenceType Type { get; }
        public bool IsValid => Handle != IntPtr.Zero;
    }
}
