/*
 * Wraps the Java class com/lormevik/util/RDLockerSet so C# can call its Lock and Unlock methods,
 * and so Java calls to those methods can reach C# subclasses that override them. Calls from C# go
 * one way: arguments become JNI values, the Java virtual method is looked up through the shared
 * _members table and invoked, and the result is wrapped again. Calls from Java go the other way:
 * they arrive at the static n_ methods, which find the managed object for the Java reference and
 * call the virtual C# method. Lock takes a string and returns a Java object, and Unlock takes a
 * string and an object.
 */
using System;
using System.Text;
using Android.Content;
using Android.Runtime;
using Java.Interop;

namespace Com.Lormevik.Util
{
    [global::Android.Runtime.Register("com/lormevik/util/RDLockerSet", DoNotGenerateAcw = true)]
    public class RDLockerSet : global::Java.Lang.Object
    {

        /// <summary>
        /// Caches the JNI class and method lookups for the Java class, and every member below goes
        /// through it, so the class name here must match the one in the Register attribute.
        /// </summary>
        static readonly JniPeerMembers _members = new XAPeerMembers("com/lormevik/util/RDLockerSet", typeof(RDLockerSet));

        internal static new IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used when wrapping a Java object that already exists, and transfer decides whether this
		/// wrapper takes over the incoming JNI reference.
		/// </summary>
		protected RDLockerSet (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe RDLockerSet ()
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle is already set when the runtime has bound a Java object, and creating a
			// second Java instance here would orphan the first.
			if (Handle != IntPtr.Zero)
				return;

			try {
				var __o = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				// TransferLocalRef hands the new object's local reference to this wrapper, which
				// keeps its own reference and releases the local one, so the constructor never
				// deletes it by hand.
				SetHandle (__o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

		/// <summary>
		/// Holds the delegate once it is made, and the handler named in the Register attribute
		/// below hands it to Java, so the same delegate serves every call.
		/// </summary>
		static Delegate cb_Lock_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetLock_Ljava_lang_String_Handler ()
		{
			if (cb_Lock_Ljava_lang_String_ == null)
				cb_Lock_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_Lock_Ljava_lang_String_);
			return cb_Lock_Ljava_lang_String_;
		}

		static IntPtr n_Lock_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			// DoNotTransfer is used because the JNI references passed in from Java belong to the
			// caller for the length of the call.
			RDLockerSet __this = global::Java.Lang.Object.GetObject<RDLockerSet> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = Android.Runtime.JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			// The managed result becomes a new local reference, which Java takes as the return
			// value.
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Lock (p0));
			return __ret;
		}
#pragma warning restore 0169

		[global::Android.Runtime.Register ("Lock", "(Ljava/lang/String;)Ljava/lang/Object;", "GetLock_Ljava_lang_String_Handler")]
		public virtual unsafe global::Java.Lang.Object Lock (string p0)
		{
			// NewString makes a local reference that is not freed on its own, so the finally block
			// deletes it even when the Java call throws.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("Lock.(Ljava/lang/String;)Ljava/lang/Object;", this, __args);
				// TransferLocalRef passes the returned local reference to the wrapper, so no
				// DeleteLocalRef is needed for it.
				return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static Delegate cb_Unlock_Ljava_lang_String_Ljava_lang_Object_;
#pragma warning disable 0169
		static Delegate GetUnlock_Ljava_lang_String_Ljava_lang_Object_Handler ()
		{
			if (cb_Unlock_Ljava_lang_String_Ljava_lang_Object_ == null)
				cb_Unlock_Ljava_lang_String_Ljava_lang_Object_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_Unlock_Ljava_lang_String_Ljava_lang_Object_);
			return cb_Unlock_Ljava_lang_String_Ljava_lang_Object_;
		}

		static void n_Unlock_Ljava_lang_String_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			RDLockerSet __this = global::Java.Lang.Object.GetObject<RDLockerSet> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = Android.Runtime.JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Java.Lang.Object p1 = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.Unlock (p0, p1);
		}
#pragma warning restore 0169

		[global::Android.Runtime.Register ("Unlock", "(Ljava/lang/String;Ljava/lang/Object;)V", "GetUnlock_Ljava_lang_String_Ljava_lang_Object_Handler")]
		public virtual unsafe void Unlock (string p0, global::Java.Lang.Object p1)
		{
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_p0);
				// A null p1 is sent to Java as a null reference.
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("Unlock.(Ljava/lang/String;Ljava/lang/Object;)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
				// KeepAlive stops p1 from being collected, and its Java handle from being
				// released, before the Java call has returned.
				GC.KeepAlive (p1);
			}
		}

	}
}
