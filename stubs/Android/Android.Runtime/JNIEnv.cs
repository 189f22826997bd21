// Stands in for Mono.Android's Android.Runtime.JNIEnv (raw JNI calls). No JVM is behind it: method
// calls do nothing and return default values; strings and arrays passed as handles are kept in a
// table so that a value handed over can be read back.
using System;

namespace Android.Runtime
{
    public static class JNIEnv
    {
        static long nextId;

        // References

        public static IntPtr NewGlobalRef (IntPtr jobject)
        {
            object value = JniHandles.Get (jobject);
            return value == null ? IntPtr.Zero : JniHandles.NewLocal (value);
        }

        public static void DeleteGlobalRef (IntPtr jobject)
        {
            JniHandles.Delete (jobject);
        }

        public static void DeleteLocalRef (IntPtr jobject)
        {
            JniHandles.Delete (jobject);
        }

        public static IntPtr ToLocalJniHandle (IJavaObject value)
        {
            if (value == null || value.Handle == IntPtr.Zero)
                return IntPtr.Zero;
            return JniHandles.NewLocal (value);
        }

        // Classes and instances

        public static IntPtr GetObjectClass (IntPtr jobject)
        {
            // Always IntPtr.Zero here, while Mono.Android returns a reference to the object's Java
            // class.
            return IntPtr.Zero;
        }

        /// <summary>No JVM checks the class, so every reference is accepted.</summary>
        public static bool IsInstanceOf (IntPtr obj, IntPtr clazz)
        {
            return true;
        }

        public static string GetClassNameFromInstance (IntPtr jobject)
        {
            object value = JniHandles.Get (jobject);
            // Gives the held value's .NET full type name, or java.lang.Object for an unknown
            // handle, rather than the Java class name.
            return value == null ? "java.lang.Object" : value.GetType ().FullName;
        }

        public static IntPtr StartCreateInstance (string jniClassName, string signature, params JValue[] constructorParameters)
        {
            // Creates nothing and returns IntPtr.Zero, where Mono.Android returns a handle to a
            // new Java object.
            return IntPtr.Zero;
        }

        public static void FinishCreateInstance (IntPtr instance, string signature, params JValue[] constructorParameters)
        {
        }

        // Methods

        public static IntPtr GetMethodID (IntPtr kls, string name, string signature)
        {
            // Never fails and returns a new ID on every call, even for the same name and
            // signature, where Mono.Android looks the method up and throws when the class lacks
            // it.
            return new IntPtr (System.Threading.Interlocked.Increment (ref nextId));
        }

        public static IntPtr GetStaticMethodID (IntPtr kls, string name, string signature)
        {
            return GetMethodID (kls, name, signature);
        }

        public static unsafe void CallVoidMethod (IntPtr jobject, IntPtr jmethod) { }
        public static unsafe void CallVoidMethod (IntPtr jobject, IntPtr jmethod, JValue* parms) { }
        public static void CallVoidMethod (IntPtr jobject, IntPtr jmethod, params JValue[] parms) { }

        public static unsafe bool CallBooleanMethod (IntPtr jobject, IntPtr jmethod) { return false; }
        public static unsafe bool CallBooleanMethod (IntPtr jobject, IntPtr jmethod, JValue* parms) { return false; }
        public static bool CallBooleanMethod (IntPtr jobject, IntPtr jmethod, params JValue[] parms) { return false; }

        public static unsafe int CallIntMethod (IntPtr jobject, IntPtr jmethod) { return 0; }
        public static unsafe int CallIntMethod (IntPtr jobject, IntPtr jmethod, JValue* parms) { return 0; }
        public static int CallIntMethod (IntPtr jobject, IntPtr jmethod, params JValue[] parms) { return 0; }

        public static unsafe float CallFloatMethod (IntPtr jobject, IntPtr jmethod) { return 0; }
        public static unsafe float CallFloatMethod (IntPtr jobject, IntPtr jmethod, JValue* parms) { return 0; }

        public static unsafe IntPtr CallObjectMethod (IntPtr jobject, IntPtr jmethod) { return IntPtr.Zero; }
        public static unsafe IntPtr CallObjectMethod (IntPtr jobject, IntPtr jmethod, JValue* parms) { return IntPtr.Zero; }
        public static IntPtr CallObjectMethod (IntPtr jobject, IntPtr jmethod, params JValue[] parms) { return IntPtr.Zero; }

        // Strings

        public static IntPtr NewString (string text)
        {
            return JniHandles.NewLocal (text);
        }

        public static string GetString (IntPtr value, JniHandleOwnership transfer)
        {
            object text = JniHandles.Get (value);
            if (transfer != JniHandleOwnership.DoNotTransfer)
                JniHandles.Delete (value);
            return text?.ToString ();
        }

        // Arrays

        public static IntPtr NewArray<T> (T[] array)
        {
            return array == null ? IntPtr.Zero : JniHandles.NewLocal (array.Clone ());
        }

        public static void CopyArray<T> (IntPtr src, T[] dest)
        {
            if (dest != null && JniHandles.Get (src) is T[] source)
                Array.Copy (source, dest, Math.Min (source.Length, dest.Length));
        }

        public static void CopyArray<T> (T[] src, IntPtr dest)
        {
            if (src != null && JniHandles.Get (dest) is T[] target)
                Array.Copy (src, target, Math.Min (src.Length, target.Length));
        }

        public static Array GetArray (IntPtr array_ptr, JniHandleOwnership transfer, Type element_type)
        {
            var source = JniHandles.Get (array_ptr) as Array;
            if (transfer != JniHandleOwnership.DoNotTransfer)
                JniHandles.Delete (array_ptr);
            return source == null ? null : (Array) source.Clone ();
        }

        public static T[] GetArray<T> (IntPtr array_ptr)
        {
            return JniHandles.Get (array_ptr) is T[] source ? (T[]) source.Clone () : null;
        }

        public static int GetArrayLength (IntPtr array_ptr)
        {
            return JniHandles.Get (array_ptr) is Array source ? source.Length : 0;
        }
    }
}
