/*
 * Wraps the Java class com/lormevik/util/RDRecent, which is built from an Android Context and
 * offers a count, three per-index getters (page, path, vtype), an insert of a string with two
 * ints, removal by index or by string, clear and close. Every C# member makes a fresh JNI call
 * through the shared _members table, with no state kept on the managed side. The Java method can
 * also be served by a C# override: Java reaches the static n_ method, which finds the managed
 * object and calls the virtual member. Java method names are matched exactly, case included, so
 * the mixed spellings in the Register attributes (GetCount and Close against clear, get_page and
 * insert) have to stay as they are.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.Content;
using Android.Runtime;
using Java.Interop;


namespace Com.Lormevik.Util
{
    [global::Android.Runtime.Register("com/lormevik/util/RDRecent", DoNotGenerateAcw = true)]
    public class RDRecent : global::Java.Lang.Object
    {

        /// <summary>
        /// Resolves the Java class once, and every method ID lookup below goes through it, so the
        /// name has to match the Register attribute on the class.
        /// </summary>
        static readonly JniPeerMembers _members = new XAPeerMembers("com/lormevik/util/RDRecent", typeof(RDRecent));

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
		/// Wraps a Java object that already exists, and transfer decides whether this wrapper takes
		/// over the incoming reference.
		/// </summary>
		protected RDRecent (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		[global::Android.Runtime.Register (".ctor", "(Landroid/content/Context;)V", "")]
		public unsafe RDRecent (global::Android.Content.Context p0)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Returns early when the runtime has already bound a Java object, so a second instance
			// is never created.
			if (Handle != IntPtr.Zero)
				return;

			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The Context's Java handle is passed, or a null reference when p0 is null.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				var __o = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;)V", GetType (), __args);
				SetHandle (__o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;)V", this, __args);
			} finally {
				// Keeps p0, and so its Java handle, alive until the Java constructor has returned.
				GC.KeepAlive (p0);
			}
		}

		static Delegate cb_GetCount;
#pragma warning disable 0169
		static Delegate GetGetCountHandler ()
		{
			if (cb_GetCount == null)
				cb_GetCount = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetCount);
			return cb_GetCount;
		}

		/// <summary>
		/// When Java calls GetCount, control comes here, and then reaches the Count getter of the
		/// managed object, including any override.
		/// </summary>
		static int n_GetCount (IntPtr jnienv, IntPtr native__this)
		{
			RDRecent __this = global::Java.Lang.Object.GetObject<RDRecent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.Count;
		}
#pragma warning restore 0169

		public virtual unsafe int Count {
			[global::Android.Runtime.Register ("GetCount", "()I", "GetGetCountHandler")]
			get {
				try {
					// Each read makes a new JNI call, so two reads can differ if the Java object
					// changes between them.
					int __ret = _members.InstanceMethods.InvokeVirtualInt32Method ("GetCount.()I", this, null);
					return __ret;
				} finally {
				}
			}
		}

		static Delegate cb_Close;
#pragma warning disable 0169
		static Delegate GetCloseHandler ()
		{
			if (cb_Close == null)
				cb_Close = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Close);
			return cb_Close;
		}

		static void n_Close (IntPtr jnienv, IntPtr native__this)
		{
			RDRecent __this = global::Java.Lang.Object.GetObject<RDRecent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Close ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Forwards to the Java method "Close", written with a capital C, and that spelling must
		/// match for the method ID lookup to succeed.
		/// </summary>
		[global::Android.Runtime.Register ("Close", "()V", "GetCloseHandler")]
		public virtual unsafe void Close ()
		{
			try {
				_members.InstanceMethods.InvokeVirtualVoidMethod ("Close.()V", this, null);
			} finally {
			}
		}

		/// <summary>
		/// The field is spelled cb_clear, but it caches the delegate for n_Clear, which Java
		/// reaches through "clear".
		/// </summary>
		static Delegate cb_clear;
#pragma warning disable 0169
		static Delegate GetClearHandler ()
		{
			if (cb_clear == null)
				cb_clear = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Clear);
			return cb_clear;
		}

		static void n_Clear (IntPtr jnienv, IntPtr native__this)
		{
			RDRecent __this = global::Java.Lang.Object.GetObject<RDRecent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Clear ();
		}
#pragma warning restore 0169

		/// <summary>
		/// The C# name is Clear, but it binds to the lowercase Java method "clear" given in the
		/// signature below.
		/// </summary>
		[global::Android.Runtime.Register ("clear", "()V", "GetClearHandler")]
		public virtual unsafe void Clear ()
		{
			try {
				_members.InstanceMethods.InvokeVirtualVoidMethod ("clear.()V", this, null);
			} finally {
			}
		}

		static Delegate cb_get_page_I;
#pragma warning disable 0169
		static Delegate GetGet_page_IHandler ()
		{
			if (cb_get_page_I == null)
				cb_get_page_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_I) n_Get_page_I);
			return cb_get_page_I;
		}

		/// <summary>
		/// The int index crosses JNI by value, and the int result comes back unchanged.
		/// </summary>
		static int n_Get_page_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			RDRecent __this = global::Java.Lang.Object.GetObject<RDRecent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.Get_page (p0);
		}
#pragma warning restore 0169

		[global::Android.Runtime.Register ("get_page", "(I)I", "GetGet_page_IHandler")]
		public virtual unsafe int Get_page (int p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The index is passed as is, with no range check on this side.
				__args [0] = new JniArgumentValue (p0);
				int __ret = _members.InstanceMethods.InvokeVirtualInt32Method ("get_page.(I)I", this, __args);
				return __ret;
			} finally {
			}
		}

		static Delegate cb_get_path_I;
#pragma warning disable 0169
		static Delegate GetGet_path_IHandler ()
		{
			if (cb_get_path_I == null)
				cb_get_path_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_L) n_Get_path_I);
			return cb_get_path_I;
		}

		static IntPtr n_Get_path_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			RDRecent __this = global::Java.Lang.Object.GetObject<RDRecent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// NewString makes a local reference, which Java takes as the return value of get_path.
			return JNIEnv.NewString (__this.Get_path (p0));
		}
#pragma warning restore 0169

		[global::Android.Runtime.Register ("get_path", "(I)Ljava/lang/String;", "GetGet_path_IHandler")]
		public virtual unsafe string Get_path (int p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("get_path.(I)Ljava/lang/String;", this, __args);
				// GetString with TransferLocalRef turns the Java string into a C# string and frees
				// the local reference, so nothing is left to delete.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		static Delegate cb_get_vtype_I;
#pragma warning disable 0169
		static Delegate GetGet_vtype_IHandler ()
		{
			if (cb_get_vtype_I == null)
				cb_get_vtype_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_I) n_Get_vtype_I);
			return cb_get_vtype_I;
		}

		static int n_Get_vtype_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			RDRecent __this = global::Java.Lang.Object.GetObject<RDRecent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.Get_vtype (p0);
		}
#pragma warning restore 0169

		[global::Android.Runtime.Register ("get_vtype", "(I)I", "GetGet_vtype_IHandler")]
		public virtual unsafe int Get_vtype (int p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				int __ret = _members.InstanceMethods.InvokeVirtualInt32Method ("get_vtype.(I)I", this, __args);
				return __ret;
			} finally {
			}
		}

		static Delegate cb_insert_Ljava_lang_String_II;
#pragma warning disable 0169
		static Delegate GetInsert_Ljava_lang_String_IIHandler ()
		{
			if (cb_insert_Ljava_lang_String_II == null)
				cb_insert_Ljava_lang_String_II = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLII_V) n_Insert_Ljava_lang_String_II);
			return cb_insert_Ljava_lang_String_II;
		}

		/// <summary>
		/// The string is read without taking over Java's reference, and the two ints pass through
		/// unchanged.
		/// </summary>
		static void n_Insert_Ljava_lang_String_II (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1, int p2)
		{
			RDRecent __this = global::Java.Lang.Object.GetObject<RDRecent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = Android.Runtime.JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.Insert (p0, p1, p2);
		}
#pragma warning restore 0169

		[global::Android.Runtime.Register ("insert", "(Ljava/lang/String;II)V", "GetInsert_Ljava_lang_String_IIHandler")]
		public virtual unsafe void Insert (string p0, int p1, int p2)
		{
			// Only the string needs a JNI reference, and the finally block deletes it whether or
			// not the insert call throws.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (native_p0);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue (p2);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("insert.(Ljava/lang/String;II)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		/// <summary>
		/// Java has two overloads of remove, and the signature tells them apart, so this int
		/// overload has its own cached delegate and handler, separate from the string overload
		/// below.
		/// </summary>
		static Delegate cb_remove_I;
#pragma warning disable 0169
		static Delegate GetRemove_IHandler ()
		{
			if (cb_remove_I == null)
				cb_remove_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_Remove_I);
			return cb_remove_I;
		}

		static void n_Remove_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			RDRecent __this = global::Java.Lang.Object.GetObject<RDRecent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Remove (p0);
		}
#pragma warning restore 0169

		[global::Android.Runtime.Register ("remove", "(I)V", "GetRemove_IHandler")]
		public virtual unsafe void Remove (int p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// The lookup key includes "(I)V", so this call binds only to the int overload of
				// the Java method.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("remove.(I)V", this, __args);
			} finally {
			}
		}

		static Delegate cb_remove_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetRemove_Ljava_lang_String_Handler ()
		{
			if (cb_remove_Ljava_lang_String_ == null)
				cb_remove_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Remove_Ljava_lang_String_);
			return cb_remove_Ljava_lang_String_;
		}

		static void n_Remove_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			RDRecent __this = global::Java.Lang.Object.GetObject<RDRecent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = Android.Runtime.JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.Remove (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Maps to the Java remove that takes a String; C# picks this overload or the int one from
		/// the argument's static type.
		/// </summary>
		[global::Android.Runtime.Register ("remove", "(Ljava/lang/String;)V", "GetRemove_Ljava_lang_String_Handler")]
		public virtual unsafe void Remove (string p0)
		{
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("remove.(Ljava/lang/String;)V", this, __args);
			} finally {
				// Frees the string's local reference even if the Java call throws.
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

	}
}
