/*
 * Binds a Java view interface to C# and carries calls across JNI in both directions. Managed code
 * that holds a Java object implementing the interface uses ILayoutViewInvoker. Its public methods
 * look up a Java method ID against the object's runtime class, pack the arguments into a
 * stack-allocated JValue array and make the JNI call. Calls coming from Java land in the static n_
 * methods, which find the managed peer of the Java object and call the matching interface member.
 * The Get…Handler methods named in the Register attributes build and cache those entry points as
 * delegates. Each invoker owns one global class reference, created in its constructor and released
 * in Dispose, and every method ID lookup depends on it.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Lormevik.View {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.lormevik.view']/interface[@name='ILayoutView']"
	[global::Android.Runtime.Register ("com/lormevik/view/ILayoutView", DoNotGenerateAcw=true)]
	[global::Java.Interop.JavaTypeParameters (new string [] {"T"})]
	public partial interface ILayoutView : global::Java.Lang.IObject {
		
		// Each member maps one to one onto a Java method of com.lormevik.view.ILayoutView. The
		// Register attribute gives the Java name, the JNI signature and the handler name in
		// ILayoutViewInvoker, and all three must match exactly.
		[global::Android.Runtime.Register ("BundleRestorePos", "(Landroid/os/Bundle;)V", "GetBundleRestorePos_Landroid_os_Bundle_Handler", ApiSince=19)]
		void BundleRestorePos (global::Android.OS.Bundle? p0);
		
		// Both Bundle members take a nullable android.os.Bundle, and the invoker passes a null
		// argument across as a null Java reference rather than rejecting it.
		[global::Android.Runtime.Register ("BundleSavePos", "(Landroid/os/Bundle;)V", "GetBundleSavePos_Landroid_os_Bundle_Handler", ApiSince=19)]
		void BundleSavePos (global::Android.OS.Bundle? p0);
		
		[global::Android.Runtime.Register ("GetScreenX", "(FI)I", "GetGetScreenX_FIHandler", ApiSince=1)]
		int GetScreenX (float p0, int p1);
		
		// Same shape as GetScreenX, with descriptor (FI)I; the invoker passes both values through
		// unchanged and returns the Java int as is.
		[global::Android.Runtime.Register ("GetScreenY", "(FI)I", "GetGetScreenY_FIHandler", ApiSince=1)]
		int GetScreenY (float p0, int p1);
		
		// ()Z is a no-argument Java method returning boolean, so the invoker uses
		// CallBooleanMethod with no argument array.
		[global::Android.Runtime.Register ("PDFCanSave", "()Z", "GetPDFCanSaveHandler", ApiSince=1)]
		bool PDFCanSave ();
		
		[global::Android.Runtime.Register ("PDFCancelAnnot", "()V", "GetPDFCancelAnnotHandler", ApiSince=1)]
		void PDFCancelAnnot ();
		
		[global::Android.Runtime.Register ("PDFClose", "()V", "GetPDFCloseHandler", ApiSince=1)]
		void PDFClose ();
		
		[global::Android.Runtime.Register ("PDFEditAnnot", "()V", "GetPDFEditAnnotHandler", ApiSince=3)]
		void PDFEditAnnot ();
		
		[global::Android.Runtime.Register ("PDFEndAnnot", "()V", "GetPDFEndAnnotHandler", ApiSince=1)]
		void PDFEndAnnot ();
		
		[global::Android.Runtime.Register ("PDFFind", "(I)V", "GetPDFFind_IHandler", ApiSince=1)]
		void PDFFind (int p0);
		
		[global::Android.Runtime.Register ("PDFFindEnd", "()V", "GetPDFFindEndHandler", ApiSince=1)]
		void PDFFindEnd ();
		
		// The descriptor lists a java.lang.String followed by two booleans (ZZ), and the C#
		// parameters must stay in that order: string, then the two bools.
		[global::Android.Runtime.Register ("PDFFindStart", "(Ljava/lang/String;ZZ)V", "GetPDFFindStart_Ljava_lang_String_ZZHandler", ApiSince=1)]
		void PDFFindStart (string? p0, bool p1, bool p2);
		
		// The return descriptor names the Java Document class, so the result comes back wrapped as
		// the managed Com.Lormevik.Pdf.Document or null.
		[global::Android.Runtime.Register ("PDFGetDoc", "()Lcom/lormevik/pdf/Document;", "GetPDFGetDocHandler", ApiSince=1)]
		global::Com.Lormevik.Pdf.Document? PDFGetDoc ();
		
		[global::Android.Runtime.Register ("PDFGotoPage", "(I)V", "GetPDFGotoPage_IHandler", ApiSince=1)]
		void PDFGotoPage (int p0);
		
		// The $ in ILayoutView$PDFLayoutListener marks a nested Java type, which is bound on the
		// C# side as the flat name ILayoutViewPDFLayoutListener; the handler name here must match
		// the static method in ILayoutViewInvoker character for character.
		[global::Android.Runtime.Register ("PDFOpen", "(Lcom/lormevik/pdf/Document;Lcom/lormevik/view/ILayoutView$PDFLayoutListener;)V", "GetPDFOpen_Lcom_selmeria_Document_Lcom_lormevik_view_ILayoutView_PDFLayoutListener_Handler", ApiSince=1)]
		void PDFOpen (global::Com.Lormevik.Pdf.Document? p0, global::Com.Lormevik.View.ILayoutViewPDFLayoutListener? p1);
		
		[global::Android.Runtime.Register ("PDFPerformAnnot", "()V", "GetPDFPerformAnnotHandler", ApiSince=1)]
		void PDFPerformAnnot ();
		
		[global::Android.Runtime.Register ("PDFRedo", "()V", "GetPDFRedoHandler", ApiSince=1)]
		void PDFRedo ();
		
		[global::Android.Runtime.Register ("PDFRemoveAnnot", "()V", "GetPDFRemoveAnnotHandler", ApiSince=3)]
		void PDFRemoveAnnot ();
		
		[global::Android.Runtime.Register ("PDFSave", "()Z", "GetPDFSaveHandler", ApiSince=1)]
		bool PDFSave ();
		
		[global::Android.Runtime.Register ("PDFScrolltoPage", "(I)V", "GetPDFScrolltoPage_IHandler", ApiSince=3)]
		void PDFScrolltoPage (int p0);
		
		// Takes a java.lang.String and returns a boolean; the invoker builds a Java string from p0
		// for the call and frees it afterwards.
		[global::Android.Runtime.Register ("PDFSetAttachment", "(Ljava/lang/String;)Z", "GetPDFSetAttachment_Ljava_lang_String_Handler", ApiSince=3)]
		bool PDFSetAttachment (string? p0);
		
		[global::Android.Runtime.Register ("PDFSetEditbox", "(I)V", "GetPDFSetEditbox_IHandler", ApiSince=1)]
		void PDFSetEditbox (int p0);
		
		[global::Android.Runtime.Register ("PDFSetEllipse", "(I)V", "GetPDFSetEllipse_IHandler", ApiSince=1)]
		void PDFSetEllipse (int p0);
		
		[global::Android.Runtime.Register ("PDFSetInk", "(I)V", "GetPDFSetInk_IHandler", ApiSince=1)]
		void PDFSetInk (int p0);
		
		[global::Android.Runtime.Register ("PDFSetLine", "(I)V", "GetPDFSetLine_IHandler", ApiSince=1)]
		void PDFSetLine (int p0);
		
		[global::Android.Runtime.Register ("PDFSetNote", "(I)V", "GetPDFSetNote_IHandler", ApiSince=1)]
		void PDFSetNote (int p0);
		
		[global::Android.Runtime.Register ("PDFSetPolygon", "(I)V", "GetPDFSetPolygon_IHandler", ApiSince=1)]
		void PDFSetPolygon (int p0);
		
		[global::Android.Runtime.Register ("PDFSetPolyline", "(I)V", "GetPDFSetPolyline_IHandler", ApiSince=1)]
		void PDFSetPolyline (int p0);
		
		[global::Android.Runtime.Register ("PDFSetRect", "(I)V", "GetPDFSetRect_IHandler", ApiSince=1)]
		void PDFSetRect (int p0);
		
		// Among the PDFSet members that take a single int, only this one returns a value
		// (descriptor (I)Z); the others are (I)V.
		[global::Android.Runtime.Register ("PDFSetSelMarkup", "(I)Z", "GetPDFSetSelMarkup_IHandler", ApiSince=3)]
		bool PDFSetSelMarkup (int p0);
		
		// Unlike the neighbouring PDFSet members, this one takes no argument, so its descriptor is
		// ()V.
		[global::Android.Runtime.Register ("PDFSetSelect", "()V", "GetPDFSetSelectHandler", ApiSince=1)]
		void PDFSetSelect ();
		
		[global::Android.Runtime.Register ("PDFSetStamp", "(I)V", "GetPDFSetStamp_IHandler", ApiSince=1)]
		void PDFSetStamp (int p0);
		
		[global::Android.Runtime.Register ("PDFSetView", "(I)V", "GetPDFSetView_IHandler", ApiSince=1)]
		void PDFSetView (int p0);
		
		[global::Android.Runtime.Register ("PDFUndo", "()V", "GetPDFUndoHandler", ApiSince=1)]
		void PDFUndo ();
		
		[global::Android.Runtime.Register ("PDFUpdatePage", "(I)V", "GetPDFUpdatePage_IHandler", ApiSince=1)]
		void PDFUpdatePage (int p0);
		
	}
	
	/// <summary>
	/// This class stands in for a Java object that implements com.lormevik.view.ILayoutView but has
	/// no managed peer of its own, and it forwards every call through JNI. DoNotGenerateAcw means
	/// no Java callable wrapper is produced for it.
	/// </summary>
	[global::Android.Runtime.Register ("com/lormevik/view/ILayoutView", DoNotGenerateAcw=true)]
	internal class ILayoutViewInvoker : global::Java.Lang.Object, global::Com.Lormevik.View.ILayoutView {
		/// <summary>
		/// Shared by every invoker instance: it ties the Java type name to this managed type and
		/// supplies the interface's class handle used by Validate.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/lormevik/view/ILayoutView", typeof (ILayoutViewInvoker));
		
		/// <summary>
		/// This is the class of the Java interface itself, used only to test whether a handle
		/// implements it; per-object method lookups use class_ref, the object's concrete class.
		/// </summary>
		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}
		
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			// Returning this type's own members makes the Java.Lang.Object base resolve members
			// against this binding instead of the base class's.
			get { return _members; }
		}
		
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			// Per instance, not static: it is the concrete class of the wrapped object and becomes
			// IntPtr.Zero once Dispose has run.
			get { return class_ref; }
		}
		
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			// The managed type recorded in _members, which is ILayoutViewInvoker as passed to the
			// XAPeerMembers constructor.
			get { return _members.ManagedPeerType; }
		}
		
		/// <summary>
		/// A JNI global reference to the runtime class of the wrapped object. It stays valid across
		/// calls and threads, unlike the local reference it is made from. It keeps that class
		/// loaded, which keeps the cached method IDs below valid. This instance owns it and frees
		/// it in Dispose.
		/// </summary>
		IntPtr class_ref;
		
		/// <summary>
		/// The new modifier hides the base class's static GetObject. Callers get an ILayoutView for
		/// a raw handle, either an existing managed peer or a new wrapper. The transfer argument
		/// says whether the reference behind the handle is taken over.
		/// </summary>
		public static new global::Com.Lormevik.View.ILayoutView? GetObject (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (handle, transfer);
		}
		
		/// <summary>
		/// Static because it runs inside the base-constructor call, before this instance exists; it
		/// returns the same handle unchanged when the check passes.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			// The test is against the interface class, so any Java class that implements the
			// interface is accepted. The exception message names the object's actual Java class,
			// read from the instance.
			if (!global::Android.Runtime.JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new global::System.InvalidCastException ("Unable to convert instance of type '" + global::Android.Runtime.JNIEnv.GetClassNameFromInstance (handle) + "' to type 'com.lormevik.view.ILayoutView'.");
			return handle;
		}
		
		/// <summary>
		/// Frees the class reference before base.Dispose releases the object handle, and the order
		/// matters because base.Dispose does not know about class_ref.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			// A zero class_ref means it was never created or was already freed, so a second
			// Dispose does not delete the same global reference twice.
			if (this.class_ref != IntPtr.Zero)
				global::Android.Runtime.JNIEnv.DeleteGlobalRef (this.class_ref);
			// After this, ThresholdClass reports IntPtr.Zero. Cached method IDs are not cleared,
			// so no method of this instance should be called after Dispose.
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}
		
		/// <summary>
		/// The base constructor receives Validate(handle), so a handle whose object does not
		/// implement com.lormevik.view.ILayoutView throws InvalidCastException before any wrapper
		/// state exists.
		/// </summary>
		public ILayoutViewInvoker (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// Handle is already set by the base constructor at this point; GetObjectClass returns
			// a local reference to the object's runtime class.
			IntPtr local_ref = global::Android.Runtime.JNIEnv.GetObjectClass (Handle);
			// Promotes the class to a global reference, because a local reference would lapse when
			// the current JNI frame ends, while class_ref must survive for the object's lifetime.
			this.class_ref = global::Android.Runtime.JNIEnv.NewGlobalRef (local_ref);
			// The local reference is no longer needed once the global one exists, and deleting it
			// keeps the JNI local reference table from growing.
			global::Android.Runtime.JNIEnv.DeleteLocalRef (local_ref);
		}
		
		/// <summary>
		/// One delegate per Java method, held in a static field so it is built once for the whole
		/// process and not collected while Java can still call it.
		/// </summary>
		static Delegate? cb_BundleRestorePos_Landroid_os_Bundle_;
#pragma warning disable 0169
		/// <summary>
		/// The runtime finds this method through the handler name in the matching Register
		/// attribute. The null check is not locked, so simultaneous first calls may each build a
		/// delegate, and the last assignment is kept. The cast selects the marshalling signature:
		/// two pointers for env and this, one object reference, void result.
		/// </summary>
		static Delegate GetBundleRestorePos_Landroid_os_Bundle_Handler ()
		{
			if (cb_BundleRestorePos_Landroid_os_Bundle_ == null)
				cb_BundleRestorePos_Landroid_os_Bundle_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_BundleRestorePos_Landroid_os_Bundle_);
			return cb_BundleRestorePos_Landroid_os_Bundle_;
		}
		
		/// <summary>
		/// Called from Java when a Java caller invokes the method on an object whose managed side
		/// implements ILayoutView; it unwraps the JNI handles and forwards to the managed
		/// implementation.
		/// </summary>
		static void n_BundleRestorePos_Landroid_os_Bundle_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			// DoNotTransfer leaves the incoming references owned by JNI for the length of the
			// call, so GetObject neither frees nor keeps them.
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The Bundle argument is wrapped the same way, and a null Java reference arrives as a
			// null managed Bundle.
			var p0 = global::Java.Lang.Object.GetObject<global::Android.OS.Bundle> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.BundleRestorePos (p0);
		}
#pragma warning restore 0169
		
		/// <summary>
		/// Per-instance cache of the JNI method ID. It is resolved against class_ref, the concrete
		/// class of this object, and IntPtr.Zero means not yet looked up.
		/// </summary>
		IntPtr id_BundleRestorePos_Landroid_os_Bundle_;
		public unsafe void BundleRestorePos (global::Android.OS.Bundle? p0)
		{
			// The lookup costs a string search in the JVM, so it happens only on the first call
			// through this instance; the name and descriptor must match the Java method exactly or
			// GetMethodID fails.
			if (id_BundleRestorePos_Landroid_os_Bundle_ == IntPtr.Zero)
				id_BundleRestorePos_Landroid_os_Bundle_ = JNIEnv.GetMethodID (class_ref, "BundleRestorePos", "(Landroid/os/Bundle;)V");
			// One JValue slot per Java parameter, allocated on the stack for this call only, so
			// nothing is left to free afterwards.
			JValue* __args = stackalloc JValue [1];
			// The cast to Java.Lang.Object reaches the Handle property; a null Bundle is sent as a
			// zero handle, which Java sees as null.
			__args [0] = new JValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			JNIEnv.CallVoidMethod (Handle, id_BundleRestorePos_Landroid_os_Bundle_, __args);
		}
		
		static Delegate? cb_BundleSavePos_Landroid_os_Bundle_;
#pragma warning disable 0169
		static Delegate GetBundleSavePos_Landroid_os_Bundle_Handler ()
		{
			if (cb_BundleSavePos_Landroid_os_Bundle_ == null)
				cb_BundleSavePos_Landroid_os_Bundle_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_BundleSavePos_Landroid_os_Bundle_);
			return cb_BundleSavePos_Landroid_os_Bundle_;
		}
		
		static void n_BundleSavePos_Landroid_os_Bundle_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var p0 = global::Java.Lang.Object.GetObject<global::Android.OS.Bundle> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.BundleSavePos (p0);
		}
#pragma warning restore 0169
		
		IntPtr id_BundleSavePos_Landroid_os_Bundle_;
		public unsafe void BundleSavePos (global::Android.OS.Bundle? p0)
		{
			if (id_BundleSavePos_Landroid_os_Bundle_ == IntPtr.Zero)
				id_BundleSavePos_Landroid_os_Bundle_ = JNIEnv.GetMethodID (class_ref, "BundleSavePos", "(Landroid/os/Bundle;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			JNIEnv.CallVoidMethod (Handle, id_BundleSavePos_Landroid_os_Bundle_, __args);
		}
		
		/// <summary>
		/// Cached delegate for the Java-to-managed GetScreenX path.
		/// </summary>
		static Delegate? cb_GetScreenX_FI;
#pragma warning disable 0169
		static Delegate GetGetScreenX_FIHandler ()
		{
			if (cb_GetScreenX_FI == null)
				cb_GetScreenX_FI = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPFI_I) n_GetScreenX_FI);
			return cb_GetScreenX_FI;
		}
		
		/// <summary>
		/// The float and int arrive already converted by JNI, and the managed int result is handed
		/// straight back to Java as its return value.
		/// </summary>
		static int n_GetScreenX_FI (IntPtr jnienv, IntPtr native__this, float p0, int p1)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			int __ret = __this.GetScreenX (p0, p1);
			return __ret;
		}
#pragma warning restore 0169
		
		IntPtr id_GetScreenX_FI;
		/// <summary>
		/// Worked case: GetScreenX(12.5f, 3) fills slot 0 with the jfloat 12.5 and slot 1 with the
		/// jint 3, in the order fixed by (FI)I, and the Java int result comes back unchanged.
		/// </summary>
		public unsafe int GetScreenX (float p0, int p1)
		{
			if (id_GetScreenX_FI == IntPtr.Zero)
				id_GetScreenX_FI = JNIEnv.GetMethodID (class_ref, "GetScreenX", "(FI)I");
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			int __ret = JNIEnv.CallIntMethod (this.Handle, id_GetScreenX_FI, __args);
			return __ret;
		}
		
		static Delegate? cb_GetScreenY_FI;
#pragma warning disable 0169
		static Delegate GetGetScreenY_FIHandler ()
		{
			if (cb_GetScreenY_FI == null)
				cb_GetScreenY_FI = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPFI_I) n_GetScreenY_FI);
			return cb_GetScreenY_FI;
		}
		
		static int n_GetScreenY_FI (IntPtr jnienv, IntPtr native__this, float p0, int p1)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			int __ret = __this.GetScreenY (p0, p1);
			return __ret;
		}
#pragma warning restore 0169
		
		IntPtr id_GetScreenY_FI;
		/// <summary>
		/// Mirrors GetScreenX: its own cached method ID, two stack slots in (float, int) order, and
		/// the Java int returned directly.
		/// </summary>
		public unsafe int GetScreenY (float p0, int p1)
		{
			if (id_GetScreenY_FI == IntPtr.Zero)
				id_GetScreenY_FI = JNIEnv.GetMethodID (class_ref, "GetScreenY", "(FI)I");
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			int __ret = JNIEnv.CallIntMethod (this.Handle, id_GetScreenY_FI, __args);
			return __ret;
		}
		
		static Delegate? cb_PDFCanSave;
#pragma warning disable 0169
		static Delegate GetPDFCanSaveHandler ()
		{
			if (cb_PDFCanSave == null)
				cb_PDFCanSave = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_PDFCanSave);
			return cb_PDFCanSave;
		}
		
		/// <summary>
		/// No arguments beyond env and this, so the marshal type is _JniMarshal_PP_Z and the
		/// managed bool is returned directly to Java.
		/// </summary>
		static bool n_PDFCanSave (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.PDFCanSave ();
			return __ret;
		}
#pragma warning restore 0169
		
		IntPtr id_PDFCanSave;
		/// <summary>
		/// A method without parameters needs no JValue array, so the overload without arguments is
		/// used.
		/// </summary>
		public unsafe bool PDFCanSave ()
		{
			if (id_PDFCanSave == IntPtr.Zero)
				id_PDFCanSave = JNIEnv.GetMethodID (class_ref, "PDFCanSave", "()Z");
			bool __ret = JNIEnv.CallBooleanMethod (this.Handle, id_PDFCanSave);
			return __ret;
		}
		
		static Delegate? cb_PDFCancelAnnot;
#pragma warning disable 0169
		static Delegate GetPDFCancelAnnotHandler ()
		{
			if (cb_PDFCancelAnnot == null)
				cb_PDFCancelAnnot = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_PDFCancelAnnot);
			return cb_PDFCancelAnnot;
		}
		
		static void n_PDFCancelAnnot (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.PDFCancelAnnot ();
		}
#pragma warning restore 0169
		
		IntPtr id_PDFCancelAnnot;
		public unsafe void PDFCancelAnnot ()
		{
			if (id_PDFCancelAnnot == IntPtr.Zero)
				id_PDFCancelAnnot = JNIEnv.GetMethodID (class_ref, "PDFCancelAnnot", "()V");
			// Void calls with no arguments just pass the object handle and the cached method ID.
			JNIEnv.CallVoidMethod (Handle, id_PDFCancelAnnot);
		}
		
		static Delegate? cb_PDFClose;
#pragma warning disable 0169
		static Delegate GetPDFCloseHandler ()
		{
			if (cb_PDFClose == null)
				cb_PDFClose = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_PDFClose);
			return cb_PDFClose;
		}
		
		/// <summary>
		/// Forwards a Java-side call to the managed implementation's PDFClose with no arguments to
		/// convert.
		/// </summary>
		static void n_PDFClose (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.PDFClose ();
		}
#pragma warning restore 0169
		
		IntPtr id_PDFClose;
		public unsafe void PDFClose ()
		{
			if (id_PDFClose == IntPtr.Zero)
				id_PDFClose = JNIEnv.GetMethodID (class_ref, "PDFClose", "()V");
			// Same pattern as the other void calls without arguments; the method ID is looked up
			// once per instance on first use.
			JNIEnv.CallVoidMethod (Handle, id_PDFClose);
		}
		
		static Delegate? cb_PDFEditAnnot;
#pragma warning disable 0169
		static Delegate GetPDFEditAnnotHandler ()
		{
			if (cb_PDFEditAnnot == null)
				cb_PDFEditAnnot = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_PDFEditAnnot);
			return cb_PDFEditAnnot;
		}
		
		/// <summary>
		/// PDFEditAnnot, PDFEndAnnot, PDFPerformAnnot, PDFCancelAnnot and PDFRemoveAnnot all follow
		/// this shape: resolve the managed peer, then call the member with nothing to unwrap.
		/// </summary>
		static void n_PDFEditAnnot (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.PDFEditAnnot ();
		}
#pragma warning restore 0169
		
		IntPtr id_PDFEditAnnot;
		public unsafe void PDFEditAnnot ()
		{
			if (id_PDFEditAnnot == IntPtr.Zero)
				id_PDFEditAnnot = JNIEnv.GetMethodID (class_ref, "PDFEditAnnot", "()V");
			JNIEnv.CallVoidMethod (Handle, id_PDFEditAnnot);
		}
		
		static Delegate? cb_PDFEndAnnot;
#pragma warning disable 0169
		static Delegate GetPDFEndAnnotHandler ()
		{
			if (cb_PDFEndAnnot == null)
				cb_PDFEndAnnot = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_PDFEndAnnot);
			return cb_PDFEndAnnot;
		}
		
		static void n_PDFEndAnnot (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.PDFEndAnnot ();
		}
#pragma warning restore 0169
		
		IntPtr id_PDFEndAnnot;
		public unsafe void PDFEndAnnot ()
		{
			if (id_PDFEndAnnot == IntPtr.Zero)
				id_PDFEndAnnot = JNIEnv.GetMethodID (class_ref, "PDFEndAnnot", "()V");
			JNIEnv.CallVoidMethod (Handle, id_PDFEndAnnot);
		}
		
		static Delegate? cb_PDFFind_I;
#pragma warning disable 0169
		static Delegate GetPDFFind_IHandler ()
		{
			if (cb_PDFFind_I == null)
				cb_PDFFind_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_PDFFind_I);
			return cb_PDFFind_I;
		}
		
		/// <summary>
		/// The int parameter needs no wrapping and is passed to the managed PDFFind as received.
		/// </summary>
		static void n_PDFFind_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.PDFFind (p0);
		}
#pragma warning restore 0169
		
		IntPtr id_PDFFind_I;
		/// <summary>
		/// Worked case: PDFFind(1) puts the jint 1 in the single slot; the value is not checked or
		/// changed on the managed side.
		/// </summary>
		public unsafe void PDFFind (int p0)
		{
			if (id_PDFFind_I == IntPtr.Zero)
				id_PDFFind_I = JNIEnv.GetMethodID (class_ref, "PDFFind", "(I)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod (Handle, id_PDFFind_I, __args);
		}
		
		static Delegate? cb_PDFFindEnd;
#pragma warning disable 0169
		static Delegate GetPDFFindEndHandler ()
		{
			if (cb_PDFFindEnd == null)
				cb_PDFFindEnd = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_PDFFindEnd);
			return cb_PDFFindEnd;
		}
		
		static void n_PDFFindEnd (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.PDFFindEnd ();
		}
#pragma warning restore 0169
		
		IntPtr id_PDFFindEnd;
		public unsafe void PDFFindEnd ()
		{
			if (id_PDFFindEnd == IntPtr.Zero)
				id_PDFFindEnd = JNIEnv.GetMethodID (class_ref, "PDFFindEnd", "()V");
			JNIEnv.CallVoidMethod (Handle, id_PDFFindEnd);
		}
		
		static Delegate? cb_PDFFindStart_Ljava_lang_String_ZZ;
#pragma warning disable 0169
		static Delegate GetPDFFindStart_Ljava_lang_String_ZZHandler ()
		{
			if (cb_PDFFindStart_Ljava_lang_String_ZZ == null)
				cb_PDFFindStart_Ljava_lang_String_ZZ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLZZ_V) n_PDFFindStart_Ljava_lang_String_ZZ);
			return cb_PDFFindStart_Ljava_lang_String_ZZ;
		}
		
		/// <summary>
		/// The Java string arrives as a reference and the two booleans as plain values, so only the
		/// first argument needs converting.
		/// </summary>
		static void n_PDFFindStart_Ljava_lang_String_ZZ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, bool p1, bool p2)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// GetString copies the Java string into a managed string, and a null Java reference
			// gives null; DoNotTransfer leaves the reference with JNI.
			string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.PDFFindStart (p0, p1, p2);
		}
#pragma warning restore 0169
		
		IntPtr id_PDFFindStart_Ljava_lang_String_ZZ;
		/// <summary>
		/// Unlike the primitive-argument methods, this one creates a Java object for its argument
		/// and must free it, so the order is: create, call, delete.
		/// </summary>
		public unsafe void PDFFindStart (string? p0, bool p1, bool p2)
		{
			if (id_PDFFindStart_Ljava_lang_String_ZZ == IntPtr.Zero)
				id_PDFFindStart_Ljava_lang_String_ZZ = JNIEnv.GetMethodID (class_ref, "PDFFindStart", "(Ljava/lang/String;ZZ)V");
			// NewString returns a JNI local reference to a new Java string holding p0's
			// characters.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (native_p0);
			__args [1] = new JValue (p1);
			__args [2] = new JValue (p2);
			JNIEnv.CallVoidMethod (Handle, id_PDFFindStart_Ljava_lang_String_ZZ, __args);
			// Freed right after the call so that repeated searches from a long-running managed
			// thread do not pile up local references.
			JNIEnv.DeleteLocalRef (native_p0);
		}
		
		static Delegate? cb_PDFGetDoc;
#pragma warning disable 0169
		static Delegate GetPDFGetDocHandler ()
		{
			if (cb_PDFGetDoc == null)
				cb_PDFGetDoc = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_PDFGetDoc);
			return cb_PDFGetDoc;
		}
		
		/// <summary>
		/// The managed Document is turned back into a JNI local reference that Java receives as
		/// this method's return value.
		/// </summary>
		static IntPtr n_PDFGetDoc (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.PDFGetDoc ());
		}
#pragma warning restore 0169
		
		IntPtr id_PDFGetDoc;
		/// <summary>
		/// The Java result arrives as an object reference and is wrapped as a managed Document
		/// before it is returned.
		/// </summary>
		public unsafe global::Com.Lormevik.Pdf.Document? PDFGetDoc ()
		{
			if (id_PDFGetDoc == IntPtr.Zero)
				id_PDFGetDoc = JNIEnv.GetMethodID (class_ref, "PDFGetDoc", "()Lcom/lormevik/pdf/Document;");
			// TransferLocalRef hands the returned local reference to GetObject, which takes care
			// of it, so no DeleteLocalRef follows. The ! only silences the compiler's null warning
			// and adds no runtime check.
			global::Com.Lormevik.Pdf.Document __ret = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Pdf.Document> (JNIEnv.CallObjectMethod (Handle, id_PDFGetDoc), JniHandleOwnership.TransferLocalRef)!;
			return __ret;
		}
		
		static Delegate? cb_PDFGotoPage_I;
#pragma warning disable 0169
		static Delegate GetPDFGotoPage_IHandler ()
		{
			if (cb_PDFGotoPage_I == null)
				cb_PDFGotoPage_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_PDFGotoPage_I);
			return cb_PDFGotoPage_I;
		}
		
		/// <summary>
		/// The page argument is forwarded as the plain int Java passed.
		/// </summary>
		static void n_PDFGotoPage_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.PDFGotoPage (p0);
		}
#pragma warning restore 0169
		
		IntPtr id_PDFGotoPage_I;
		/// <summary>
		/// Same one-int pattern as PDFFind; each such method keeps its own cached ID because the
		/// IDs differ per Java method.
		/// </summary>
		public unsafe void PDFGotoPage (int p0)
		{
			if (id_PDFGotoPage_I == IntPtr.Zero)
				id_PDFGotoPage_I = JNIEnv.GetMethodID (class_ref, "PDFGotoPage", "(I)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod (Handle, id_PDFGotoPage_I, __args);
		}
		
		static Delegate? cb_PDFOpen_Lcom_selmeria_Document_Lcom_lormevik_view_ILayoutView_PDFLayoutListener_;
#pragma warning disable 0169
		static Delegate GetPDFOpen_Lcom_selmeria_Document_Lcom_lormevik_view_ILayoutView_PDFLayoutListener_Handler ()
		{
			if (cb_PDFOpen_Lcom_selmeria_Document_Lcom_lormevik_view_ILayoutView_PDFLayoutListener_ == null)
				cb_PDFOpen_Lcom_selmeria_Document_Lcom_lormevik_view_ILayoutView_PDFLayoutListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_PDFOpen_Lcom_selmeria_Document_Lcom_lormevik_view_ILayoutView_PDFLayoutListener_);
			return cb_PDFOpen_Lcom_selmeria_Document_Lcom_lormevik_view_ILayoutView_PDFLayoutListener_;
		}
		
		/// <summary>
		/// Two object references are unwrapped here, first the Document and then the listener, each
		/// with DoNotTransfer so JNI keeps ownership.
		/// </summary>
		static void n_PDFOpen_Lcom_selmeria_Document_Lcom_lormevik_view_ILayoutView_PDFLayoutListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Pdf.Document> (native_p0, JniHandleOwnership.DoNotTransfer);
			// The listener is looked up as the bound interface type, giving a managed view of
			// whatever Java object was passed.
			var p1 = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutViewPDFLayoutListener> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.PDFOpen (p0, p1);
		}
#pragma warning restore 0169
		
		IntPtr id_PDFOpen_Lcom_selmeria_Document_Lcom_lormevik_view_ILayoutView_PDFLayoutListener_;
		/// <summary>
		/// Both arguments are existing Java objects, so their handles are passed as they are,
		/// nothing new is created, and nothing has to be deleted after the call.
		/// </summary>
		public unsafe void PDFOpen (global::Com.Lormevik.Pdf.Document? p0, global::Com.Lormevik.View.ILayoutViewPDFLayoutListener? p1)
		{
			if (id_PDFOpen_Lcom_selmeria_Document_Lcom_lormevik_view_ILayoutView_PDFLayoutListener_ == IntPtr.Zero)
				id_PDFOpen_Lcom_selmeria_Document_Lcom_lormevik_view_ILayoutView_PDFLayoutListener_ = JNIEnv.GetMethodID (class_ref, "PDFOpen", "(Lcom/lormevik/pdf/Document;Lcom/lormevik/view/ILayoutView$PDFLayoutListener;)V");
			JValue* __args = stackalloc JValue [2];
			// Document derives from Java.Lang.Object and exposes Handle directly; a null Document
			// is sent as a zero handle.
			__args [0] = new JValue (p0 == null ? IntPtr.Zero : p0.Handle);
			// The listener is an interface, so it is cast to Java.Lang.Object to reach its handle,
			// which holds only if the implementing object derives from Java.Lang.Object.
			__args [1] = new JValue (p1 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
			JNIEnv.CallVoidMethod (Handle, id_PDFOpen_Lcom_selmeria_Document_Lcom_lormevik_view_ILayoutView_PDFLayoutListener_, __args);
		}
		
		static Delegate? cb_PDFPerformAnnot;
#pragma warning disable 0169
		static Delegate GetPDFPerformAnnotHandler ()
		{
			if (cb_PDFPerformAnnot == null)
				cb_PDFPerformAnnot = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_PDFPerformAnnot);
			return cb_PDFPerformAnnot;
		}
		
		static void n_PDFPerformAnnot (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.PDFPerformAnnot ();
		}
#pragma warning restore 0169
		
		IntPtr id_PDFPerformAnnot;
		public unsafe void PDFPerformAnnot ()
		{
			if (id_PDFPerformAnnot == IntPtr.Zero)
				id_PDFPerformAnnot = JNIEnv.GetMethodID (class_ref, "PDFPerformAnnot", "()V");
			JNIEnv.CallVoidMethod (Handle, id_PDFPerformAnnot);
		}
		
		static Delegate? cb_PDFRedo;
#pragma warning disable 0169
		static Delegate GetPDFRedoHandler ()
		{
			if (cb_PDFRedo == null)
				cb_PDFRedo = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_PDFRedo);
			return cb_PDFRedo;
		}
		
		static void n_PDFRedo (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.PDFRedo ();
		}
#pragma warning restore 0169
		
		IntPtr id_PDFRedo;
		public unsafe void PDFRedo ()
		{
			if (id_PDFRedo == IntPtr.Zero)
				id_PDFRedo = JNIEnv.GetMethodID (class_ref, "PDFRedo", "()V");
			JNIEnv.CallVoidMethod (Handle, id_PDFRedo);
		}
		
		static Delegate? cb_PDFRemoveAnnot;
#pragma warning disable 0169
		static Delegate GetPDFRemoveAnnotHandler ()
		{
			if (cb_PDFRemoveAnnot == null)
				cb_PDFRemoveAnnot = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_PDFRemoveAnnot);
			return cb_PDFRemoveAnnot;
		}
		
		static void n_PDFRemoveAnnot (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.PDFRemoveAnnot ();
		}
#pragma warning restore 0169
		
		IntPtr id_PDFRemoveAnnot;
		public unsafe void PDFRemoveAnnot ()
		{
			if (id_PDFRemoveAnnot == IntPtr.Zero)
				id_PDFRemoveAnnot = JNIEnv.GetMethodID (class_ref, "PDFRemoveAnnot", "()V");
			JNIEnv.CallVoidMethod (Handle, id_PDFRemoveAnnot);
		}
		
		static Delegate? cb_PDFSave;
#pragma warning disable 0169
		static Delegate GetPDFSaveHandler ()
		{
			if (cb_PDFSave == null)
				cb_PDFSave = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_PDFSave);
			return cb_PDFSave;
		}
		
		/// <summary>
		/// Returns the managed implementation's bool as the Java boolean result.
		/// </summary>
		static bool n_PDFSave (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.PDFSave ();
			return __ret;
		}
#pragma warning restore 0169
		
		IntPtr id_PDFSave;
		/// <summary>
		/// Same shape as PDFCanSave: no arguments and CallBooleanMethod matching the Z return.
		/// </summary>
		public unsafe bool PDFSave ()
		{
			if (id_PDFSave == IntPtr.Zero)
				id_PDFSave = JNIEnv.GetMethodID (class_ref, "PDFSave", "()Z");
			bool __ret = JNIEnv.CallBooleanMethod (this.Handle, id_PDFSave);
			return __ret;
		}
		
		static Delegate? cb_PDFScrolltoPage_I;
#pragma warning disable 0169
		static Delegate GetPDFScrolltoPage_IHandler ()
		{
			if (cb_PDFScrolltoPage_I == null)
				cb_PDFScrolltoPage_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_PDFScrolltoPage_I);
			return cb_PDFScrolltoPage_I;
		}
		
		static void n_PDFScrolltoPage_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.PDFScrolltoPage (p0);
		}
#pragma warning restore 0169
		
		IntPtr id_PDFScrolltoPage_I;
		/// <summary>
		/// One-int void call; the argument travels in a single stack slot.
		/// </summary>
		public unsafe void PDFScrolltoPage (int p0)
		{
			if (id_PDFScrolltoPage_I == IntPtr.Zero)
				id_PDFScrolltoPage_I = JNIEnv.GetMethodID (class_ref, "PDFScrolltoPage", "(I)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod (Handle, id_PDFScrolltoPage_I, __args);
		}
		
		static Delegate? cb_PDFSetAttachment_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetPDFSetAttachment_Ljava_lang_String_Handler ()
		{
			if (cb_PDFSetAttachment_Ljava_lang_String_ == null)
				cb_PDFSetAttachment_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_Z) n_PDFSetAttachment_Ljava_lang_String_);
			return cb_PDFSetAttachment_Ljava_lang_String_;
		}
		
		/// <summary>
		/// Converts the Java string to a managed one before calling the member, and returns its
		/// bool result to Java.
		/// </summary>
		static bool n_PDFSetAttachment_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.PDFSetAttachment (p0);
			return __ret;
		}
#pragma warning restore 0169
		
		IntPtr id_PDFSetAttachment_Ljava_lang_String_;
		/// <summary>
		/// Combines the string handling of PDFFindStart with a boolean result: build a Java string,
		/// call, free it, and then return.
		/// </summary>
		public unsafe bool PDFSetAttachment (string? p0)
		{
			if (id_PDFSetAttachment_Ljava_lang_String_ == IntPtr.Zero)
				id_PDFSetAttachment_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "PDFSetAttachment", "(Ljava/lang/String;)Z");
			// The local reference created here must live until CallBooleanMethod finishes, which
			// is why it is deleted only after the call.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_p0);
			// The result is held in __ret so that the string reference can be freed before
			// returning.
			bool __ret = JNIEnv.CallBooleanMethod (this.Handle, id_PDFSetAttachment_Ljava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}
		
		static Delegate? cb_PDFSetEditbox_I;
#pragma warning disable 0169
		static Delegate GetPDFSetEditbox_IHandler ()
		{
			if (cb_PDFSetEditbox_I == null)
				cb_PDFSetEditbox_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_PDFSetEditbox_I);
			return cb_PDFSetEditbox_I;
		}
		
		static void n_PDFSetEditbox_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.PDFSetEditbox (p0);
		}
#pragma warning restore 0169
		
		IntPtr id_PDFSetEditbox_I;
		/// <summary>
		/// PDFSetEditbox through PDFSetStamp and PDFSetView share this one-int void shape and
		/// differ only in method name and cached ID.
		/// </summary>
		public unsafe void PDFSetEditbox (int p0)
		{
			if (id_PDFSetEditbox_I == IntPtr.Zero)
				id_PDFSetEditbox_I = JNIEnv.GetMethodID (class_ref, "PDFSetEditbox", "(I)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod (Handle, id_PDFSetEditbox_I, __args);
		}
		
		static Delegate? cb_PDFSetEllipse_I;
#pragma warning disable 0169
		static Delegate GetPDFSetEllipse_IHandler ()
		{
			if (cb_PDFSetEllipse_I == null)
				cb_PDFSetEllipse_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_PDFSetEllipse_I);
			return cb_PDFSetEllipse_I;
		}
		
		static void n_PDFSetEllipse_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.PDFSetEllipse (p0);
		}
#pragma warning restore 0169
		
		IntPtr id_PDFSetEllipse_I;
		public unsafe void PDFSetEllipse (int p0)
		{
			if (id_PDFSetEllipse_I == IntPtr.Zero)
				id_PDFSetEllipse_I = JNIEnv.GetMethodID (class_ref, "PDFSetEllipse", "(I)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod (Handle, id_PDFSetEllipse_I, __args);
		}
		
		static Delegate? cb_PDFSetInk_I;
#pragma warning disable 0169
		static Delegate GetPDFSetInk_IHandler ()
		{
			if (cb_PDFSetInk_I == null)
				cb_PDFSetInk_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_PDFSetInk_I);
			return cb_PDFSetInk_I;
		}
		
		static void n_PDFSetInk_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.PDFSetInk (p0);
		}
#pragma warning restore 0169
		
		IntPtr id_PDFSetInk_I;
		public unsafe void PDFSetInk (int p0)
		{
			if (id_PDFSetInk_I == IntPtr.Zero)
				id_PDFSetInk_I = JNIEnv.GetMethodID (class_ref, "PDFSetInk", "(I)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod (Handle, id_PDFSetInk_I, __args);
		}
		
		static Delegate? cb_PDFSetLine_I;
#pragma warning disable 0169
		static Delegate GetPDFSetLine_IHandler ()
		{
			if (cb_PDFSetLine_I == null)
				cb_PDFSetLine_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_PDFSetLine_I);
			return cb_PDFSetLine_I;
		}
		
		static void n_PDFSetLine_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.PDFSetLine (p0);
		}
#pragma warning restore 0169
		
		IntPtr id_PDFSetLine_I;
		public unsafe void PDFSetLine (int p0)
		{
			if (id_PDFSetLine_I == IntPtr.Zero)
				id_PDFSetLine_I = JNIEnv.GetMethodID (class_ref, "PDFSetLine", "(I)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod (Handle, id_PDFSetLine_I, __args);
		}
		
		static Delegate? cb_PDFSetNote_I;
#pragma warning disable 0169
		static Delegate GetPDFSetNote_IHandler ()
		{
			if (cb_PDFSetNote_I == null)
				cb_PDFSetNote_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_PDFSetNote_I);
			return cb_PDFSetNote_I;
		}
		
		static void n_PDFSetNote_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.PDFSetNote (p0);
		}
#pragma warning restore 0169
		
		IntPtr id_PDFSetNote_I;
		public unsafe void PDFSetNote (int p0)
		{
			if (id_PDFSetNote_I == IntPtr.Zero)
				id_PDFSetNote_I = JNIEnv.GetMethodID (class_ref, "PDFSetNote", "(I)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod (Handle, id_PDFSetNote_I, __args);
		}
		
		static Delegate? cb_PDFSetPolygon_I;
#pragma warning disable 0169
		static Delegate GetPDFSetPolygon_IHandler ()
		{
			if (cb_PDFSetPolygon_I == null)
				cb_PDFSetPolygon_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_PDFSetPolygon_I);
			return cb_PDFSetPolygon_I;
		}
		
		static void n_PDFSetPolygon_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.PDFSetPolygon (p0);
		}
#pragma warning restore 0169
		
		IntPtr id_PDFSetPolygon_I;
		public unsafe void PDFSetPolygon (int p0)
		{
			if (id_PDFSetPolygon_I == IntPtr.Zero)
				id_PDFSetPolygon_I = JNIEnv.GetMethodID (class_ref, "PDFSetPolygon", "(I)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod (Handle, id_PDFSetPolygon_I, __args);
		}
		
		static Delegate? cb_PDFSetPolyline_I;
#pragma warning disable 0169
		static Delegate GetPDFSetPolyline_IHandler ()
		{
			if (cb_PDFSetPolyline_I == null)
				cb_PDFSetPolyline_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_PDFSetPolyline_I);
			return cb_PDFSetPolyline_I;
		}
		
		static void n_PDFSetPolyline_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.PDFSetPolyline (p0);
		}
#pragma warning restore 0169
		
		IntPtr id_PDFSetPolyline_I;
		public unsafe void PDFSetPolyline (int p0)
		{
			if (id_PDFSetPolyline_I == IntPtr.Zero)
				id_PDFSetPolyline_I = JNIEnv.GetMethodID (class_ref, "PDFSetPolyline", "(I)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod (Handle, id_PDFSetPolyline_I, __args);
		}
		
		static Delegate? cb_PDFSetRect_I;
#pragma warning disable 0169
		static Delegate GetPDFSetRect_IHandler ()
		{
			if (cb_PDFSetRect_I == null)
				cb_PDFSetRect_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_PDFSetRect_I);
			return cb_PDFSetRect_I;
		}
		
		static void n_PDFSetRect_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.PDFSetRect (p0);
		}
#pragma warning restore 0169
		
		IntPtr id_PDFSetRect_I;
		/// <summary>
		/// The same one-int void call, keyed to PDFSetRect's own name and descriptor.
		/// </summary>
		public unsafe void PDFSetRect (int p0)
		{
			if (id_PDFSetRect_I == IntPtr.Zero)
				id_PDFSetRect_I = JNIEnv.GetMethodID (class_ref, "PDFSetRect", "(I)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod (Handle, id_PDFSetRect_I, __args);
		}
		
		static Delegate? cb_PDFSetSelMarkup_I;
#pragma warning disable 0169
		static Delegate GetPDFSetSelMarkup_IHandler ()
		{
			if (cb_PDFSetSelMarkup_I == null)
				cb_PDFSetSelMarkup_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_Z) n_PDFSetSelMarkup_I);
			return cb_PDFSetSelMarkup_I;
		}
		
		/// <summary>
		/// The only handler among the single-int PDFSet members with a bool result, so it uses the
		/// _JniMarshal_PPI_Z delegate type.
		/// </summary>
		static bool n_PDFSetSelMarkup_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.PDFSetSelMarkup (p0);
			return __ret;
		}
#pragma warning restore 0169
		
		IntPtr id_PDFSetSelMarkup_I;
		/// <summary>
		/// Worked case: PDFSetSelMarkup(2) sends the jint 2 and returns whatever boolean the Java
		/// method gives back, without any check on the managed side.
		/// </summary>
		public unsafe bool PDFSetSelMarkup (int p0)
		{
			if (id_PDFSetSelMarkup_I == IntPtr.Zero)
				id_PDFSetSelMarkup_I = JNIEnv.GetMethodID (class_ref, "PDFSetSelMarkup", "(I)Z");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			// CallBooleanMethod is used here instead of CallVoidMethod because the descriptor ends
			// in Z.
			bool __ret = JNIEnv.CallBooleanMethod (this.Handle, id_PDFSetSelMarkup_I, __args);
			return __ret;
		}
		
		static Delegate? cb_PDFSetSelect;
#pragma warning disable 0169
		static Delegate GetPDFSetSelectHandler ()
		{
			if (cb_PDFSetSelect == null)
				cb_PDFSetSelect = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_PDFSetSelect);
			return cb_PDFSetSelect;
		}
		
		static void n_PDFSetSelect (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.PDFSetSelect ();
		}
#pragma warning restore 0169
		
		IntPtr id_PDFSetSelect;
		/// <summary>
		/// Takes no argument, unlike its one-int PDFSet neighbours, so no JValue array is built.
		/// </summary>
		public unsafe void PDFSetSelect ()
		{
			if (id_PDFSetSelect == IntPtr.Zero)
				id_PDFSetSelect = JNIEnv.GetMethodID (class_ref, "PDFSetSelect", "()V");
			JNIEnv.CallVoidMethod (Handle, id_PDFSetSelect);
		}
		
		static Delegate? cb_PDFSetStamp_I;
#pragma warning disable 0169
		static Delegate GetPDFSetStamp_IHandler ()
		{
			if (cb_PDFSetStamp_I == null)
				cb_PDFSetStamp_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_PDFSetStamp_I);
			return cb_PDFSetStamp_I;
		}
		
		static void n_PDFSetStamp_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.PDFSetStamp (p0);
		}
#pragma warning restore 0169
		
		IntPtr id_PDFSetStamp_I;
		public unsafe void PDFSetStamp (int p0)
		{
			if (id_PDFSetStamp_I == IntPtr.Zero)
				id_PDFSetStamp_I = JNIEnv.GetMethodID (class_ref, "PDFSetStamp", "(I)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod (Handle, id_PDFSetStamp_I, __args);
		}
		
		static Delegate? cb_PDFSetView_I;
#pragma warning disable 0169
		static Delegate GetPDFSetView_IHandler ()
		{
			if (cb_PDFSetView_I == null)
				cb_PDFSetView_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_PDFSetView_I);
			return cb_PDFSetView_I;
		}
		
		static void n_PDFSetView_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.PDFSetView (p0);
		}
#pragma warning restore 0169
		
		IntPtr id_PDFSetView_I;
		/// <summary>
		/// One-int void call; the value in p0 is passed to Java without range checks on this side.
		/// </summary>
		public unsafe void PDFSetView (int p0)
		{
			if (id_PDFSetView_I == IntPtr.Zero)
				id_PDFSetView_I = JNIEnv.GetMethodID (class_ref, "PDFSetView", "(I)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod (Handle, id_PDFSetView_I, __args);
		}
		
		static Delegate? cb_PDFUndo;
#pragma warning disable 0169
		static Delegate GetPDFUndoHandler ()
		{
			if (cb_PDFUndo == null)
				cb_PDFUndo = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_PDFUndo);
			return cb_PDFUndo;
		}
		
		static void n_PDFUndo (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.PDFUndo ();
		}
#pragma warning restore 0169
		
		IntPtr id_PDFUndo;
		/// <summary>
		/// Void call without arguments, resolved once per instance like the others.
		/// </summary>
		public unsafe void PDFUndo ()
		{
			if (id_PDFUndo == IntPtr.Zero)
				id_PDFUndo = JNIEnv.GetMethodID (class_ref, "PDFUndo", "()V");
			JNIEnv.CallVoidMethod (Handle, id_PDFUndo);
		}
		
		static Delegate? cb_PDFUpdatePage_I;
#pragma warning disable 0169
		static Delegate GetPDFUpdatePage_IHandler ()
		{
			if (cb_PDFUpdatePage_I == null)
				cb_PDFUpdatePage_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_PDFUpdatePage_I);
			return cb_PDFUpdatePage_I;
		}
		
		static void n_PDFUpdatePage_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.PDFUpdatePage (p0);
		}
#pragma warning restore 0169
		
		IntPtr id_PDFUpdatePage_I;
		/// <summary>
		/// The last one-int void call: cached ID on first use, one stack slot, then CallVoidMethod
		/// on this object's handle.
		/// </summary>
		public unsafe void PDFUpdatePage (int p0)
		{
			if (id_PDFUpdatePage_I == IntPtr.Zero)
				id_PDFUpdatePage_I = JNIEnv.GetMethodID (class_ref, "PDFUpdatePage", "(I)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod (Handle, id_PDFUpdatePage_I, __args);
		}
		
	}
}
