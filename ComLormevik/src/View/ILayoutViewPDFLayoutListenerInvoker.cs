/*
 * Carries ILayoutView.PDFLayoutListener events across the JNI boundary in both directions. When
 * Java calls a listener that is a managed object, the runtime takes a delegate from a Get*Handler
 * method, and its n_* method turns raw JNI handles into managed objects and strings before calling
 * the managed implementation. When managed code holds a Java listener, it is wrapped in this
 * class, and each interface method looks up its Java method ID, packs the arguments into a JValue
 * array and calls Java. Every lookup uses the global class reference that the constructor takes,
 * and Dispose releases it.
 */
#pragma warning disable 1591

using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Lormevik.View {

	/// <summary>
	/// Wraps a Java ILayoutView.PDFLayoutListener that has no managed peer. The Get*Handler
	/// methods are the ones the Register attributes of ILayoutViewPDFLayoutListener name; they
	/// let Java reach a managed listener, and the instance methods forward calls to Java.
	/// </summary>
	[global::Android.Runtime.Register ("com/lormevik/view/ILayoutView$PDFLayoutListener", DoNotGenerateAcw=true)]
	internal class ILayoutViewPDFLayoutListenerInvoker : global::Java.Lang.Object, ILayoutViewPDFLayoutListener {
		/// <summary>
		/// Describes the interface type, not the runtime class of any particular object;
		/// java_class_ref and Validate use it for the type check.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/lormevik/view/ILayoutView$PDFLayoutListener", typeof (ILayoutViewPDFLayoutListenerInvoker));

		/// <summary>
		/// The interface class, used only to test handles in Validate; method lookups use the
		/// instance field class_ref instead.
		/// </summary>
		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			// Reports the runtime class of the wrapped object from class_ref rather than the
			// interface class, so after Dispose it yields IntPtr.Zero.
			get { return class_ref; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Global reference to the runtime class of the wrapped Java object, set once by the
		/// constructor and freed by Dispose. Every GetMethodID call below resolves against it, so
		/// the IDs it finds belong to the concrete class that implements the interface.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Returns the managed object registered for handle, or a wrapper for it, typed as the
		/// listener interface; transfer says whether the caller's reference is taken over.
		/// </summary>
		public static new global::Com.Lormevik.View.ILayoutViewPDFLayoutListener GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutViewPDFLayoutListener> (handle, transfer);
		}

		/// <summary>
		/// Runs as the argument to the base constructor, so a handle whose object does not
		/// implement the Java interface throws InvalidCastException before the wrapper takes it
		/// over. The message names the object's actual Java class next to the interface name.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.lormevik.view.ILayoutView.PDFLayoutListener"));
			return handle;
		}

		/// <summary>
		/// Frees the global class reference before the base releases the object handle; zeroing
		/// class_ref makes a second Dispose skip DeleteGlobalRef instead of freeing the same
		/// reference twice.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public ILayoutViewPDFLayoutListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// GetObjectClass returns a local reference, which is valid only until the current JNI
			// frame ends, so it is promoted to a global one for the wrapper's lifetime and the
			// local one is deleted at once.
			IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// Holds the one delegate handed to the runtime for this callback; the static field keeps
		/// it reachable for as long as Java may call through it.
		/// </summary>
		static Delegate cb_OnPDFAnnotTapped_ILcom_selmeria_Page_Annotation_;
#pragma warning disable 0169
		static Delegate GetOnPDFAnnotTapped_ILcom_selmeria_Page_Annotation_Handler ()
		{
			// Created on the first request only; later requests return the same delegate, so all
			// listeners share it.
			if (cb_OnPDFAnnotTapped_ILcom_selmeria_Page_Annotation_ == null)
				cb_OnPDFAnnotTapped_ILcom_selmeria_Page_Annotation_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPIL_V) n_OnPDFAnnotTapped_ILcom_selmeria_Page_Annotation_);
			return cb_OnPDFAnnotTapped_ILcom_selmeria_Page_Annotation_;
		}

		/// <summary>
		/// Entry point for Java calls: native__this is resolved to the managed listener and
		/// native_p1 to an Annotation peer. DoNotTransfer is used because both references belong to
		/// the calling JNI frame and must not be released here.
		/// </summary>
		static void n_OnPDFAnnotTapped_ILcom_selmeria_Page_Annotation_ (IntPtr jnienv, IntPtr native__this, int p0, IntPtr native_p1)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutViewPDFLayoutListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var p1 = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Pdf.Page.Annotation> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.OnPDFAnnotTapped (p0, p1);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID cached per instance; IntPtr.Zero means it has not been looked up yet. Because
		/// it is tied to class_ref, wrappers of different classes never share it.
		/// </summary>
		IntPtr id_OnPDFAnnotTapped_ILcom_selmeria_Page_Annotation_;
		/// <summary>
		/// The JNI signature (ILcom/lormevik/pdf/Page$Annotation;)V means an int and a
		/// Page.Annotation, returning nothing; the $ marks Annotation as nested in Page.
		/// </summary>
		public unsafe void OnPDFAnnotTapped (int p0, global::Com.Lormevik.Pdf.Page.Annotation p1)
		{
			if (id_OnPDFAnnotTapped_ILcom_selmeria_Page_Annotation_ == IntPtr.Zero)
				id_OnPDFAnnotTapped_ILcom_selmeria_Page_Annotation_ = JNIEnv.GetMethodID (class_ref, "OnPDFAnnotTapped", "(ILcom/lormevik/pdf/Page$Annotation;)V");
			// The argument array lives on the stack only for this call; its length must equal the
			// parameter count in the signature, here 2, and the order must follow it.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (p0);
			// A null annotation is sent as a null Java reference instead of having its Handle
			// read, which would throw.
			__args [1] = new JValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_OnPDFAnnotTapped_ILcom_selmeria_Page_Annotation_, __args);
		}

		static Delegate cb_OnPDFBlankTapped_I;
#pragma warning disable 0169
		static Delegate GetOnPDFBlankTapped_IHandler ()
		{
			if (cb_OnPDFBlankTapped_I == null)
				cb_OnPDFBlankTapped_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_OnPDFBlankTapped_I);
			return cb_OnPDFBlankTapped_I;
		}

		/// <summary>
		/// Forwards a blank-area tap with its single int unchanged; an int needs no conversion, so
		/// no references are created or freed.
		/// </summary>
		static void n_OnPDFBlankTapped_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutViewPDFLayoutListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.OnPDFBlankTapped (p0);
		}
#pragma warning restore 0169

		IntPtr id_OnPDFBlankTapped_I;
		/// <summary>
		/// Signature (I)V: one int and no result, so a one-slot argument array is enough.
		/// </summary>
		public unsafe void OnPDFBlankTapped (int p0)
		{
			if (id_OnPDFBlankTapped_I == IntPtr.Zero)
				id_OnPDFBlankTapped_I = JNIEnv.GetMethodID (class_ref, "OnPDFBlankTapped", "(I)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_OnPDFBlankTapped_I, __args);
		}

		static Delegate cb_OnPDFDoubleTapped_IFF;
#pragma warning disable 0169
		static Delegate GetOnPDFDoubleTapped_IFFHandler ()
		{
			if (cb_OnPDFDoubleTapped_IFF == null)
				cb_OnPDFDoubleTapped_IFF = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPIFF_Z) n_OnPDFDoubleTapped_IFF);
			return cb_OnPDFDoubleTapped_IFF;
		}

		/// <summary>
		/// The listener's bool result becomes the Java boolean return value of the call, matching
		/// the Z at the end of (IFF)Z.
		/// </summary>
		static bool n_OnPDFDoubleTapped_IFF (IntPtr jnienv, IntPtr native__this, int p0, float p1, float p2)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutViewPDFLayoutListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.OnPDFDoubleTapped (p0, p1, p2);
			return __ret;
		}
#pragma warning restore 0169

		IntPtr id_OnPDFDoubleTapped_IFF;
		/// <summary>
		/// The only method here with a result: CallBooleanMethod is used because the signature ends
		/// in Z, and its value is whatever the Java implementation returns.
		/// </summary>
		public unsafe bool OnPDFDoubleTapped (int p0, float p1, float p2)
		{
			if (id_OnPDFDoubleTapped_IFF == IntPtr.Zero)
				id_OnPDFDoubleTapped_IFF = JNIEnv.GetMethodID (class_ref, "OnPDFDoubleTapped", "(IFF)Z");
			// Three slots in signature order: the int first, then the two floats, e.g. p0=2,
			// p1=10.5f, p2=40f arrive in Java as (2, 10.5, 40.0).
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			__args [2] = new JValue (p2);
			var __ret = JNIEnv.CallBooleanMethod (((global::Java.Lang.Object) this).Handle, id_OnPDFDoubleTapped_IFF, __args);
			return __ret;
		}

		static Delegate cb_OnPDFLongPressed_IFF;
#pragma warning disable 0169
		static Delegate GetOnPDFLongPressed_IFFHandler ()
		{
			if (cb_OnPDFLongPressed_IFF == null)
				cb_OnPDFLongPressed_IFF = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPIFF_V) n_OnPDFLongPressed_IFF);
			return cb_OnPDFLongPressed_IFF;
		}

		static void n_OnPDFLongPressed_IFF (IntPtr jnienv, IntPtr native__this, int p0, float p1, float p2)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutViewPDFLayoutListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Same shape as the double-tap callback, but any result is discarded because the Java
			// method returns void.
			__this.OnPDFLongPressed (p0, p1, p2);
		}
#pragma warning restore 0169

		IntPtr id_OnPDFLongPressed_IFF;
		/// <summary>
		/// Signature (IFF)V, so CallVoidMethod is used here, whereas OnPDFDoubleTapped uses
		/// CallBooleanMethod for (IFF)Z.
		/// </summary>
		public unsafe void OnPDFLongPressed (int p0, float p1, float p2)
		{
			if (id_OnPDFLongPressed_IFF == IntPtr.Zero)
				id_OnPDFLongPressed_IFF = JNIEnv.GetMethodID (class_ref, "OnPDFLongPressed", "(IFF)V");
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			__args [2] = new JValue (p2);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_OnPDFLongPressed_IFF, __args);
		}

		static Delegate cb_OnPDFOpen3D_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetOnPDFOpen3D_Ljava_lang_String_Handler ()
		{
			if (cb_OnPDFOpen3D_Ljava_lang_String_ == null)
				cb_OnPDFOpen3D_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnPDFOpen3D_Ljava_lang_String_);
			return cb_OnPDFOpen3D_Ljava_lang_String_;
		}

		static void n_OnPDFOpen3D_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutViewPDFLayoutListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// GetString copies the Java text into a managed string; the Java reference itself is
			// left to the JNI caller, as DoNotTransfer says.
			var p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnPDFOpen3D (p0);
		}
#pragma warning restore 0169

		IntPtr id_OnPDFOpen3D_Ljava_lang_String_;
		/// <summary>
		/// Signature (Ljava/lang/String;)V: one java.lang.String and no result.
		/// </summary>
		public unsafe void OnPDFOpen3D (string p0)
		{
			if (id_OnPDFOpen3D_Ljava_lang_String_ == IntPtr.Zero)
				id_OnPDFOpen3D_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "OnPDFOpen3D", "(Ljava/lang/String;)V");
			// NewString creates a local reference that is deleted right after the call, so
			// repeated calls from one native frame do not pile up local references.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_p0);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_OnPDFOpen3D_Ljava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_p0);
		}

		static Delegate cb_OnPDFOpenAttachment_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetOnPDFOpenAttachment_Ljava_lang_String_Handler ()
		{
			if (cb_OnPDFOpenAttachment_Ljava_lang_String_ == null)
				cb_OnPDFOpenAttachment_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnPDFOpenAttachment_Ljava_lang_String_);
			return cb_OnPDFOpenAttachment_Ljava_lang_String_;
		}

		/// <summary>
		/// Same marshaling as the 3D callback; only the Java method name and the managed method it
		/// calls differ.
		/// </summary>
		static void n_OnPDFOpenAttachment_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutViewPDFLayoutListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnPDFOpenAttachment (p0);
		}
#pragma warning restore 0169

		IntPtr id_OnPDFOpenAttachment_Ljava_lang_String_;
		public unsafe void OnPDFOpenAttachment (string p0)
		{
			if (id_OnPDFOpenAttachment_Ljava_lang_String_ == IntPtr.Zero)
				id_OnPDFOpenAttachment_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "OnPDFOpenAttachment", "(Ljava/lang/String;)V");
			// Each call converts p0 into a fresh Java string; nothing is cached between calls, so
			// two calls with the same text make two Java strings.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_p0);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_OnPDFOpenAttachment_Ljava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_p0);
		}

		static Delegate cb_OnPDFOpenJS_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetOnPDFOpenJS_Ljava_lang_String_Handler ()
		{
			if (cb_OnPDFOpenJS_Ljava_lang_String_ == null)
				cb_OnPDFOpenJS_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnPDFOpenJS_Ljava_lang_String_);
			return cb_OnPDFOpenJS_Ljava_lang_String_;
		}

		/// <summary>
		/// The script text arrives as a Java string and is passed to the listener as a managed
		/// string copy.
		/// </summary>
		static void n_OnPDFOpenJS_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutViewPDFLayoutListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnPDFOpenJS (p0);
		}
#pragma warning restore 0169

		IntPtr id_OnPDFOpenJS_Ljava_lang_String_;
		public unsafe void OnPDFOpenJS (string p0)
		{
			if (id_OnPDFOpenJS_Ljava_lang_String_ == IntPtr.Zero)
				id_OnPDFOpenJS_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "OnPDFOpenJS", "(Ljava/lang/String;)V");
			// The local string reference must stay alive until CallVoidMethod returns, which is
			// why it is deleted only afterwards.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_p0);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_OnPDFOpenJS_Ljava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_p0);
		}

		static Delegate cb_OnPDFOpenMovie_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetOnPDFOpenMovie_Ljava_lang_String_Handler ()
		{
			if (cb_OnPDFOpenMovie_Ljava_lang_String_ == null)
				cb_OnPDFOpenMovie_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnPDFOpenMovie_Ljava_lang_String_);
			return cb_OnPDFOpenMovie_Ljava_lang_String_;
		}

		/// <summary>
		/// Follows the one-string pattern: resolve the listener, copy the string, forward it.
		/// </summary>
		static void n_OnPDFOpenMovie_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutViewPDFLayoutListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnPDFOpenMovie (p0);
		}
#pragma warning restore 0169

		IntPtr id_OnPDFOpenMovie_Ljava_lang_String_;
		public unsafe void OnPDFOpenMovie (string p0)
		{
			if (id_OnPDFOpenMovie_Ljava_lang_String_ == IntPtr.Zero)
				id_OnPDFOpenMovie_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "OnPDFOpenMovie", "(Ljava/lang/String;)V");
			// The method ID cached above is reused on every later call, so GetMethodID runs once
			// per wrapper.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_p0);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_OnPDFOpenMovie_Ljava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_p0);
		}

		static Delegate cb_OnPDFOpenRendition_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetOnPDFOpenRendition_Ljava_lang_String_Handler ()
		{
			if (cb_OnPDFOpenRendition_Ljava_lang_String_ == null)
				cb_OnPDFOpenRendition_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnPDFOpenRendition_Ljava_lang_String_);
			return cb_OnPDFOpenRendition_Ljava_lang_String_;
		}

		/// <summary>
		/// Resolves the listener and forwards the rendition string; the JNI reference is left for
		/// the caller to release.
		/// </summary>
		static void n_OnPDFOpenRendition_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutViewPDFLayoutListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnPDFOpenRendition (p0);
		}
#pragma warning restore 0169

		IntPtr id_OnPDFOpenRendition_Ljava_lang_String_;
		public unsafe void OnPDFOpenRendition (string p0)
		{
			if (id_OnPDFOpenRendition_Ljava_lang_String_ == IntPtr.Zero)
				id_OnPDFOpenRendition_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "OnPDFOpenRendition", "(Ljava/lang/String;)V");
			// Converts the string, calls Java, then frees the temporary local reference.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_p0);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_OnPDFOpenRendition_Ljava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_p0);
		}

		static Delegate cb_OnPDFOpenSound_arrayILjava_lang_String_;
#pragma warning disable 0169
		static Delegate GetOnPDFOpenSound_arrayILjava_lang_String_Handler ()
		{
			if (cb_OnPDFOpenSound_arrayILjava_lang_String_ == null)
				cb_OnPDFOpenSound_arrayILjava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnPDFOpenSound_arrayILjava_lang_String_);
			return cb_OnPDFOpenSound_arrayILjava_lang_String_;
		}

		/// <summary>
		/// The Java int[] is copied into a new managed array, so the listener works on a copy.
		/// Whatever it changes is copied back into the Java array afterwards: if the listener sets
		/// p0[0] to 5, Java reads 5 once the call returns. The copy-back is skipped when p0 is
		/// null.
		/// </summary>
		static void n_OnPDFOpenSound_arrayILjava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutViewPDFLayoutListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var p0 = (int[]) JNIEnv.GetArray (native_p0, JniHandleOwnership.DoNotTransfer, typeof (int));
			var p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.OnPDFOpenSound (p0, p1);
			if (p0 != null)
				JNIEnv.CopyArray (p0, native_p0);
		}
#pragma warning restore 0169

		IntPtr id_OnPDFOpenSound_arrayILjava_lang_String_;
		/// <summary>
		/// Signature ([ILjava/lang/String;)V: an int array and a string, returning nothing, with
		/// the array used in and out.
		/// </summary>
		public unsafe void OnPDFOpenSound (int[] p0, string p1)
		{
			if (id_OnPDFOpenSound_arrayILjava_lang_String_ == IntPtr.Zero)
				id_OnPDFOpenSound_arrayILjava_lang_String_ = JNIEnv.GetMethodID (class_ref, "OnPDFOpenSound", "([ILjava/lang/String;)V");
			// NewArray copies p0 into a fresh Java int[]; after the call, CopyArray brings any
			// changes Java made back into the caller's p0.
			IntPtr native_p0 = JNIEnv.NewArray (p0);
			IntPtr native_p1 = JNIEnv.NewString (p1);
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (native_p0);
			__args [1] = new JValue (native_p1);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_OnPDFOpenSound_arrayILjava_lang_String_, __args);
			if (p0 != null) {
				JNIEnv.CopyArray (native_p0, p0);
				JNIEnv.DeleteLocalRef (native_p0);
			}
			// The string reference is freed on both paths, whether or not p0 was null.
			JNIEnv.DeleteLocalRef (native_p1);
		}

		static Delegate cb_OnPDFOpenURI_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetOnPDFOpenURI_Ljava_lang_String_Handler ()
		{
			if (cb_OnPDFOpenURI_Ljava_lang_String_ == null)
				cb_OnPDFOpenURI_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnPDFOpenURI_Ljava_lang_String_);
			return cb_OnPDFOpenURI_Ljava_lang_String_;
		}

		/// <summary>
		/// Forwards the URI text as a managed string copy; the JNI reference belongs to the caller.
		/// </summary>
		static void n_OnPDFOpenURI_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutViewPDFLayoutListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnPDFOpenURI (p0);
		}
#pragma warning restore 0169

		IntPtr id_OnPDFOpenURI_Ljava_lang_String_;
		public unsafe void OnPDFOpenURI (string p0)
		{
			if (id_OnPDFOpenURI_Ljava_lang_String_ == IntPtr.Zero)
				id_OnPDFOpenURI_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "OnPDFOpenURI", "(Ljava/lang/String;)V");
			// The temporary Java string exists only for the duration of the call.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_p0);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_OnPDFOpenURI_Ljava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_p0);
		}

		static Delegate cb_OnPDFPageChanged_I;
#pragma warning disable 0169
		static Delegate GetOnPDFPageChanged_IHandler ()
		{
			if (cb_OnPDFPageChanged_I == null)
				cb_OnPDFPageChanged_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_OnPDFPageChanged_I);
			return cb_OnPDFPageChanged_I;
		}

		/// <summary>
		/// Forwards the new page number without conversion.
		/// </summary>
		static void n_OnPDFPageChanged_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutViewPDFLayoutListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.OnPDFPageChanged (p0);
		}
#pragma warning restore 0169

		IntPtr id_OnPDFPageChanged_I;
		/// <summary>
		/// Signature (I)V; the same single-int pattern as OnPDFBlankTapped, only under a different
		/// Java method name.
		/// </summary>
		public unsafe void OnPDFPageChanged (int p0)
		{
			if (id_OnPDFPageChanged_I == IntPtr.Zero)
				id_OnPDFPageChanged_I = JNIEnv.GetMethodID (class_ref, "OnPDFPageChanged", "(I)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_OnPDFPageChanged_I, __args);
		}

		static Delegate cb_OnPDFPageDisplayed_Landroid_graphics_Canvas_Lcom_lormevik_view_ILayoutView_IVPage_;
#pragma warning disable 0169
		static Delegate GetOnPDFPageDisplayed_Landroid_graphics_Canvas_Lcom_lormevik_view_ILayoutView_IVPage_Handler ()
		{
			if (cb_OnPDFPageDisplayed_Landroid_graphics_Canvas_Lcom_lormevik_view_ILayoutView_IVPage_ == null)
				cb_OnPDFPageDisplayed_Landroid_graphics_Canvas_Lcom_lormevik_view_ILayoutView_IVPage_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnPDFPageDisplayed_Landroid_graphics_Canvas_Lcom_lormevik_view_ILayoutView_IVPage_);
			return cb_OnPDFPageDisplayed_Landroid_graphics_Canvas_Lcom_lormevik_view_ILayoutView_IVPage_;
		}

		/// <summary>
		/// Both arguments are resolved to peers: the Canvas to its managed Android type, and the
		/// page to an ILayoutViewVPage, which is wrapped by ILayoutViewVPageInvoker when it has no
		/// managed peer.
		/// </summary>
		static void n_OnPDFPageDisplayed_Landroid_graphics_Canvas_Lcom_lormevik_view_ILayoutView_IVPage_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutViewPDFLayoutListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var p0 = global::Java.Lang.Object.GetObject<global::Android.Graphics.Canvas> (native_p0, JniHandleOwnership.DoNotTransfer);
			var p1 = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutViewVPage> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.OnPDFPageDisplayed (p0, p1);
		}
#pragma warning restore 0169

		IntPtr id_OnPDFPageDisplayed_Landroid_graphics_Canvas_Lcom_lormevik_view_ILayoutView_IVPage_;
		/// <summary>
		/// Signature (Landroid/graphics/Canvas;Lcom/lormevik/view/ILayoutView$IVPage;)V: a Canvas
		/// and a nested IVPage, returning nothing.
		/// </summary>
		public unsafe void OnPDFPageDisplayed (global::Android.Graphics.Canvas p0, global::Com.Lormevik.View.ILayoutViewVPage p1)
		{
			if (id_OnPDFPageDisplayed_Landroid_graphics_Canvas_Lcom_lormevik_view_ILayoutView_IVPage_ == IntPtr.Zero)
				id_OnPDFPageDisplayed_Landroid_graphics_Canvas_Lcom_lormevik_view_ILayoutView_IVPage_ = JNIEnv.GetMethodID (class_ref, "OnPDFPageDisplayed", "(Landroid/graphics/Canvas;Lcom/lormevik/view/ILayoutView$IVPage;)V");
			JValue* __args = stackalloc JValue [2];
			// Either argument may be null and is then sent as a null Java reference, handled
			// separately for each slot.
			__args [0] = new JValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			__args [1] = new JValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_OnPDFPageDisplayed_Landroid_graphics_Canvas_Lcom_lormevik_view_ILayoutView_IVPage_, __args);
		}

		static Delegate cb_OnPDFPageModified_I;
#pragma warning disable 0169
		static Delegate GetOnPDFPageModified_IHandler ()
		{
			if (cb_OnPDFPageModified_I == null)
				cb_OnPDFPageModified_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_OnPDFPageModified_I);
			return cb_OnPDFPageModified_I;
		}

		/// <summary>
		/// Forwards the modified page number unchanged.
		/// </summary>
		static void n_OnPDFPageModified_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutViewPDFLayoutListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.OnPDFPageModified (p0);
		}
#pragma warning restore 0169

		IntPtr id_OnPDFPageModified_I;
		/// <summary>
		/// Signature (I)V, with the int passed straight through in one JValue.
		/// </summary>
		public unsafe void OnPDFPageModified (int p0)
		{
			if (id_OnPDFPageModified_I == IntPtr.Zero)
				id_OnPDFPageModified_I = JNIEnv.GetMethodID (class_ref, "OnPDFPageModified", "(I)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_OnPDFPageModified_I, __args);
		}

		static Delegate cb_OnPDFPageRendered_Lcom_lormevik_view_ILayoutView_IVPage_;
#pragma warning disable 0169
		static Delegate GetOnPDFPageRendered_Lcom_lormevik_view_ILayoutView_IVPage_Handler ()
		{
			if (cb_OnPDFPageRendered_Lcom_lormevik_view_ILayoutView_IVPage_ == null)
				cb_OnPDFPageRendered_Lcom_lormevik_view_ILayoutView_IVPage_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnPDFPageRendered_Lcom_lormevik_view_ILayoutView_IVPage_);
			return cb_OnPDFPageRendered_Lcom_lormevik_view_ILayoutView_IVPage_;
		}

		/// <summary>
		/// Resolves only the page; no Canvas is passed here, unlike in the displayed callback.
		/// </summary>
		static void n_OnPDFPageRendered_Lcom_lormevik_view_ILayoutView_IVPage_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutViewPDFLayoutListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutViewVPage> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnPDFPageRendered (p0);
		}
#pragma warning restore 0169

		IntPtr id_OnPDFPageRendered_Lcom_lormevik_view_ILayoutView_IVPage_;
		/// <summary>
		/// Signature (Lcom/lormevik/view/ILayoutView$IVPage;)V; the page is passed by its handle,
		/// or as a null reference.
		/// </summary>
		public unsafe void OnPDFPageRendered (global::Com.Lormevik.View.ILayoutViewVPage p0)
		{
			if (id_OnPDFPageRendered_Lcom_lormevik_view_ILayoutView_IVPage_ == IntPtr.Zero)
				id_OnPDFPageRendered_Lcom_lormevik_view_ILayoutView_IVPage_ = JNIEnv.GetMethodID (class_ref, "OnPDFPageRendered", "(Lcom/lormevik/view/ILayoutView$IVPage;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_OnPDFPageRendered_Lcom_lormevik_view_ILayoutView_IVPage_, __args);
		}

		static Delegate cb_OnPDFSearchFinished_Z;
#pragma warning disable 0169
		static Delegate GetOnPDFSearchFinished_ZHandler ()
		{
			if (cb_OnPDFSearchFinished_Z == null)
				cb_OnPDFSearchFinished_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_OnPDFSearchFinished_Z);
			return cb_OnPDFSearchFinished_Z;
		}

		/// <summary>
		/// The Java boolean arrives as a managed bool and is passed on as it is.
		/// </summary>
		static void n_OnPDFSearchFinished_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutViewPDFLayoutListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.OnPDFSearchFinished (p0);
		}
#pragma warning restore 0169

		IntPtr id_OnPDFSearchFinished_Z;
		/// <summary>
		/// Signature (Z)V: one boolean, which the JValue constructor stores as a Java boolean.
		/// </summary>
		public unsafe void OnPDFSearchFinished (bool p0)
		{
			if (id_OnPDFSearchFinished_Z == IntPtr.Zero)
				id_OnPDFSearchFinished_Z = JNIEnv.GetMethodID (class_ref, "OnPDFSearchFinished", "(Z)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_OnPDFSearchFinished_Z, __args);
		}

		static Delegate cb_OnPDFSelectEnd_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetOnPDFSelectEnd_Ljava_lang_String_Handler ()
		{
			if (cb_OnPDFSelectEnd_Ljava_lang_String_ == null)
				cb_OnPDFSelectEnd_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnPDFSelectEnd_Ljava_lang_String_);
			return cb_OnPDFSelectEnd_Ljava_lang_String_;
		}

		/// <summary>
		/// Forwards the selected text as a managed string copy.
		/// </summary>
		static void n_OnPDFSelectEnd_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutViewPDFLayoutListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnPDFSelectEnd (p0);
		}
#pragma warning restore 0169

		IntPtr id_OnPDFSelectEnd_Ljava_lang_String_;
		public unsafe void OnPDFSelectEnd (string p0)
		{
			if (id_OnPDFSelectEnd_Ljava_lang_String_ == IntPtr.Zero)
				id_OnPDFSelectEnd_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "OnPDFSelectEnd", "(Ljava/lang/String;)V");
			// The temporary Java string holding the selection is freed as soon as the call
			// returns.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_p0);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_OnPDFSelectEnd_Ljava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_p0);
		}

		static Delegate cb_OnPDFZoomEnd;
#pragma warning disable 0169
		static Delegate GetOnPDFZoomEndHandler ()
		{
			if (cb_OnPDFZoomEnd == null)
				cb_OnPDFZoomEnd = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnPDFZoomEnd);
			return cb_OnPDFZoomEnd;
		}

		/// <summary>
		/// No arguments to convert; only the listener itself is resolved.
		/// </summary>
		static void n_OnPDFZoomEnd (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutViewPDFLayoutListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.OnPDFZoomEnd ();
		}
#pragma warning restore 0169

		IntPtr id_OnPDFZoomEnd;
		public unsafe void OnPDFZoomEnd ()
		{
			// Signature ()V; with no arguments there is no JValue array, and the CallVoidMethod
			// overload without one is used.
			if (id_OnPDFZoomEnd == IntPtr.Zero)
				id_OnPDFZoomEnd = JNIEnv.GetMethodID (class_ref, "OnPDFZoomEnd", "()V");
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_OnPDFZoomEnd);
		}

		static Delegate cb_OnPDFZoomStart;
#pragma warning disable 0169
		static Delegate GetOnPDFZoomStartHandler ()
		{
			if (cb_OnPDFZoomStart == null)
				cb_OnPDFZoomStart = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnPDFZoomStart);
			return cb_OnPDFZoomStart;
		}

		/// <summary>
		/// Like the zoom-end callback, it resolves the listener and calls it with no arguments.
		/// </summary>
		static void n_OnPDFZoomStart (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutViewPDFLayoutListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.OnPDFZoomStart ();
		}
#pragma warning restore 0169

		IntPtr id_OnPDFZoomStart;
		public unsafe void OnPDFZoomStart ()
		{
			// The cached ID starts at IntPtr.Zero and is filled in on the first call only; all
			// later calls reuse it.
			if (id_OnPDFZoomStart == IntPtr.Zero)
				id_OnPDFZoomStart = JNIEnv.GetMethodID (class_ref, "OnPDFZoomStart", "()V");
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_OnPDFZoomStart);
		}
	}
}
