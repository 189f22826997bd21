/*
 * Wraps a Java object of class com/lormevik/util/RDRecentItem so managed code can read and write
 * five of its protected Java fields and call its methods through JNI. Every field accessor and
 * method call finds its Java member through the single static _members table, using the member
 * name plus its JNI signature. Each virtual method also has a static native callback and a lazily
 * cached delegate, named in its Register attribute. Java uses these to call back into a managed
 * override when the managed type is a subclass. A new instance needs a Context and an RDLockerSet,
 * and the public constructor creates the Java peer and binds it to this wrapper.
 */
#pragma warning disable 1591

using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Lormevik.Util {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDRecentItem']"
	[global::Android.Runtime.Register ("com/lormevik/util/RDRecentItem", DoNotGenerateAcw=true)]
	public class RDRecentItem : global::Java.Lang.Object {


		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDRecentItem']/field[@name='m_file']"
		[Register ("m_file")]
		protected global::Java.IO.File MFile {
			// GetObjectValue returns a new local reference, and TransferLocalRef hands it to
			// GetObject, which releases it once the managed wrapper is obtained; a null Java field
			// gives a zero handle and so null.
			get {
				// The id is the Java field name, a dot, then its JNI type descriptor; if either
				// part differs from the Java class, the field lookup fails at run time.
				const string __id = "m_file.Ljava/io/File;";
			
				return global::Java.Lang.Object.GetObject<global::Java.IO.File> (_members.InstanceFields.GetObjectValue (__id, this).Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				const string __id = "m_file.Ljava/io/File;";
			
				// A null value becomes a zero handle, which stores Java null in the field.
				var __v = JNIEnv.ToLocalJniHandle (value);
				try {
			
					_members.InstanceFields.SetValue (__id, this, new JniObjectReference (__v));
				} finally {
							// The local reference is deleted even if SetValue throws; the Java
							// field keeps its own reference, so deleting it here does not clear
							// the field.
							JNIEnv.DeleteLocalRef (__v);
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDRecentItem']/field[@name='m_pageno']"
		[Register ("m_pageno")]
		protected int MPageno {
			get {
				const string __id = "m_pageno.I";
			
					// Primitive int fields are read by value, so no JNI references are created or
					// need releasing.
					int __ret = _members.InstanceFields.GetInt32Value (__id, this);
				return __ret;
			}
			set {
				const string __id = "m_pageno.I";
			
				// Nothing is allocated for an int, so the finally block has nothing to release.
				try {
			
					_members.InstanceFields.SetValue (__id, this, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDRecentItem']/field[@name='m_thumb']"
		[Register ("m_thumb")]
		protected global::Android.Graphics.Bitmap MThumb {
			get {
				const string __id = "m_thumb.Landroid/graphics/Bitmap;";
			
				// Same ownership handling as MFile: the local reference from the field read passes
				// to the returned wrapper.
				return global::Java.Lang.Object.GetObject<global::Android.Graphics.Bitmap> (_members.InstanceFields.GetObjectValue (__id, this).Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				const string __id = "m_thumb.Landroid/graphics/Bitmap;";
			
				// The temporary local reference for the bitmap is released in the finally block
				// below.
				var __v = JNIEnv.ToLocalJniHandle (value);
				try {
			
					_members.InstanceFields.SetValue (__id, this, new JniObjectReference (__v));
				} finally {
							JNIEnv.DeleteLocalRef (__v);
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDRecentItem']/field[@name='m_view']"
		[Register ("m_view")]
		protected global::Android.Widget.RelativeLayout MView {
			get {
				const string __id = "m_view.Landroid/widget/RelativeLayout;";
			
				// A null m_view field yields null here, as with the other object fields.
				return global::Java.Lang.Object.GetObject<global::Android.Widget.RelativeLayout> (_members.InstanceFields.GetObjectValue (__id, this).Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				const string __id = "m_view.Landroid/widget/RelativeLayout;";
			
				// The temporary local reference for the layout is released in the finally block
				// below.
				var __v = JNIEnv.ToLocalJniHandle (value);
				try {
			
					_members.InstanceFields.SetValue (__id, this, new JniObjectReference (__v));
				} finally {
							JNIEnv.DeleteLocalRef (__v);
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDRecentItem']/field[@name='m_view_type']"
		[Register ("m_view_type")]
		protected int MViewType {
			get {
				const string __id = "m_view_type.I";
			
					// Read the same way as MPageno; only the field id differs.
					int __ret = _members.InstanceFields.GetInt32Value (__id, this);
				return __ret;
			}
			set {
				const string __id = "m_view_type.I";
			
				try {
			
					_members.InstanceFields.SetValue (__id, this, value);
				} finally {
				}
			}
		}

		/// <summary>
		/// Returns the JNI class handle that _members holds for the Java class, shared by all
		/// instances.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			// Lets the Java.Lang.Object base resolve its own members against this Java class
			// rather than a base class.
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			// The Java class and managed type reported here and in ThresholdType let
			// Java.Lang.Object tell whether an instance is exactly this type or a managed
			// subclass.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used when an existing Java instance is wrapped; transfer says whether this wrapper takes
		/// ownership of javaReference.
		/// </summary>
		protected RDRecentItem (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Built once per type from the Java class name; every accessor and invoker in this class
		/// depends on it, so the name must match the Java class exactly.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/lormevik/util/RDRecentItem", typeof (RDRecentItem));

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDRecentItem']/constructor[@name='RDRecentItem' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='com.lormevik.util.RDLockerSet']]"
		[Register (".ctor", "(Landroid/content/Context;Lcom/lormevik/util/RDLockerSet;)V", "")]
		public unsafe RDRecentItem (global::Android.Content.Context p0, global::Com.Lormevik.Util.RDLockerSet p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero handle means the Java object already exists and is bound to this wrapper,
			// so creating a second Java instance is skipped.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// Null arguments are passed as zero handles, which Java receives as null.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				// The instance is allocated and bound with SetHandle before FinishCreateInstance
				// runs the Java constructor, so callbacks made during construction can find this
				// managed object; GetType() lets a managed subclass get its matching Java class.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Lcom/lormevik/util/RDLockerSet;)V", GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Lcom/lormevik/util/RDLockerSet;)V", this, __args);
			} finally {
				// Keeps both arguments reachable until the JNI calls above finish using their raw
				// handles.
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p1);
			}
		}

		static global::System.Delegate cb_RDCancel;
		static global::System.Delegate GetRDCancelHandler ()
		{
			// The delegate is created on first request and reused afterward; the registration
			// named in the Register attribute fetches it through this getter.
			if (cb_RDCancel == null)
				cb_RDCancel = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_RDCancel);
			return cb_RDCancel;
		}

		static void n_RDCancel (IntPtr jnienv, IntPtr native__this)
		{
			// Finds the managed wrapper for the Java receiver without taking ownership of the
			// caller's reference, then calls the virtual method so any managed override runs.
			global::Com.Lormevik.Util.RDRecentItem __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDRecentItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.RDCancel ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDRecentItem']/method[@name='RDCancel' and count(parameter)=0]"
		[Register ("RDCancel", "()V", "GetRDCancelHandler")]
		public virtual unsafe void RDCancel ()
		{
			try {
				// If this object is a managed subclass, the Java implementation is called
				// non-virtually, so a base call from an override does not loop back into the
				// override.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("RDCancel.()V", this, null);
			} finally {
			}
		}

		static global::System.Delegate cb_RDDelete;
		static global::System.Delegate GetRDDeleteHandler ()
		{
			if (cb_RDDelete == null)
				cb_RDDelete = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_RDDelete);
			return cb_RDDelete;
		}

		static void n_RDDelete (IntPtr jnienv, IntPtr native__this)
		{
			// Same dispatch as n_RDCancel, for RDDelete.
			global::Com.Lormevik.Util.RDRecentItem __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDRecentItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.RDDelete ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDRecentItem']/method[@name='RDDelete' and count(parameter)=0]"
		[Register ("RDDelete", "()V", "GetRDDeleteHandler")]
		public virtual unsafe void RDDelete ()
		{
			try {
				// Takes no arguments, so null is passed as the argument pointer.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("RDDelete.()V", this, null);
			} finally {
			}
		}

		static global::System.Delegate cb_RDGetFile;
		static global::System.Delegate GetRDGetFileHandler ()
		{
			if (cb_RDGetFile == null)
				cb_RDGetFile = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_RDGetFile);
			return cb_RDGetFile;
		}

		static IntPtr n_RDGetFile (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lormevik.Util.RDRecentItem __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDRecentItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The returned file is converted to a new local reference for Java to own, and null
			// becomes a zero handle.
			return JNIEnv.ToLocalJniHandle (__this.RDGetFile ());
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDRecentItem']/method[@name='RDGetFile' and count(parameter)=0]"
		[Register ("RDGetFile", "()Ljava/io/File;", "GetRDGetFileHandler")]
		public virtual unsafe global::Java.IO.File RDGetFile ()
		{
			try {
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("RDGetFile.()Ljava/io/File;", this, null);
				// TransferLocalRef lets the wrapper take and release the returned reference; a
				// Java null result gives null.
				return global::Java.Lang.Object.GetObject<global::Java.IO.File> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		static global::System.Delegate cb_RDOpen_Lcom_selmeria_Document_Ljava_lang_String_;
		static global::System.Delegate GetRDOpen_Lcom_selmeria_Document_Ljava_lang_String_Handler ()
		{
			if (cb_RDOpen_Lcom_selmeria_Document_Ljava_lang_String_ == null)
				cb_RDOpen_Lcom_selmeria_Document_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_I) n_RDOpen_Lcom_selmeria_Document_Ljava_lang_String_);
			return cb_RDOpen_Lcom_selmeria_Document_Ljava_lang_String_;
		}

		static int n_RDOpen_Lcom_selmeria_Document_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::Com.Lormevik.Util.RDRecentItem __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDRecentItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Converts both Java arguments without taking ownership; a Java null string becomes a
			// null managed string.
			global::Com.Lormevik.Pdf.Document p0 = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Pdf.Document> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			string? p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
			// The int from the managed implementation goes back to Java unchanged.
			int __ret = __this.RDOpen (p0, p1);
			return __ret;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDRecentItem']/method[@name='RDOpen' and count(parameter)=2 and parameter[1][@type='com.lormevik.pdf.Document'] and parameter[2][@type='java.lang.String']]"
		[Register ("RDOpen", "(Lcom/lormevik/pdf/Document;Ljava/lang/String;)I", "GetRDOpen_Lcom_selmeria_Document_Ljava_lang_String_Handler")]
		public virtual unsafe int RDOpen (global::Com.Lormevik.Pdf.Document p0, string p1)
		{
			// Copies the managed string into a new Java string whose local reference is deleted in
			// the finally block, even if the call throws.
			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (native_p1);
				// The int is returned exactly as the Java method produced it; its meaning is
				// defined on the Java side.
				int __rm = _members.InstanceMethods.InvokeVirtualInt32Method ("RDOpen.(Lcom/lormevik/pdf/Document;Ljava/lang/String;)I", this, __args);
				return __rm;
			} finally {
				JNIEnv.DeleteLocalRef (native_p1);
				// Keeps p0 alive until the call no longer needs its handle.
				global::System.GC.KeepAlive (p0);
			}
		}

		static global::System.Delegate cb_UpdateThumb;
		static global::System.Delegate GetUpdateThumbHandler ()
		{
			if (cb_UpdateThumb == null)
				cb_UpdateThumb = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_UpdateThumb);
			return cb_UpdateThumb;
		}

		static void n_UpdateThumb (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lormevik.Util.RDRecentItem __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDRecentItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Same dispatch pattern as n_RDCancel, for UpdateThumb.
			__this.UpdateThumb ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDRecentItem']/method[@name='UpdateThumb' and count(parameter)=0]"
		[Register ("UpdateThumb", "()V", "GetUpdateThumbHandler")]
		public virtual unsafe void UpdateThumb ()
		{
			try {
				_members.InstanceMethods.InvokeVirtualVoidMethod ("UpdateThumb.()V", this, null);
			} finally {
			}
		}

		static global::System.Delegate cb_render;
		static global::System.Delegate GetRenderHandler ()
		{
			// Binds to the Java method named render, which returns a boolean.
			if (cb_render == null)
				cb_render = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_Render);
			return cb_render;
		}

		static bool n_Render (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lormevik.Util.RDRecentItem __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDRecentItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The managed bool result is returned to Java as a JNI boolean.
			return __this.Render ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDRecentItem']/method[@name='render' and count(parameter)=0]"
		[Register ("render", "()Z", "GetRenderHandler")]
		protected virtual unsafe bool Render ()
		{
			try {
				// Protected, so only this class and its subclasses can call it.
				bool __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("render.()Z", this, null);
				return __rm;
			} finally {
			}
		}

		static global::System.Delegate cb_start_render;
		static global::System.Delegate GetStart_renderHandler ()
		{
			// Binds to the Java method named start_render.
			if (cb_start_render == null)
				cb_start_render = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Start_render);
			return cb_start_render;
		}

		static void n_Start_render (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lormevik.Util.RDRecentItem __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Util.RDRecentItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.Start_render ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='RDRecentItem']/method[@name='start_render' and count(parameter)=0]"
		[Register ("start_render", "()V", "GetStart_renderHandler")]
		protected virtual unsafe void Start_render ()
		{
			try {
				// Takes no arguments and returns nothing, so only the Java call itself can fail
				// here.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("start_render.()V", this, null);
			} finally {
			}
		}

	}
}
