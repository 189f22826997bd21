/*
 * Exposes a Java page-layout class and its nested position and listener types to managed code
 * through JNI, with warning 1591 for missing XML documentation switched off for the many public
 * members. Each managed method packs its arguments on the stack and invokes the Java method of the
 * same name by its JNI signature through a member table shared per class. The static n_ methods
 * run the other way, so Java calls reach managed overrides or implementations. PDFPos keeps no
 * managed copy of its fields and reads or writes the Java object on every access. A Java listener
 * with no managed peer is wrapped by the invoker, which resolves method IDs lazily against that
 * object's own class.
 */
#pragma warning disable 1591

using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Lormevik.View {

	/// <summary>
	/// The page layout of the renderer, the common base of PDFViewHorz, PDFViewVert, PDFViewDual and
	/// PDFViewCurl. It is not an Android view itself: the hosting view forwards its size (VResize),
	/// drawing (VDraw), scrolling (VComputeScroll) and touches (VTouchEvent), and hears back through
	/// IPDFViewListener. Screen positions are in pixels of the hosting view.
	/// </summary>
	[global::Android.Runtime.Register ("com/lormevik/view/PDFView", DoNotGenerateAcw=true)]
	public class PDFView : global::Java.Lang.Object {
		/// <summary>
		/// One member table per Java class, shared by every instance: it turns the "name.signature"
		/// strings used below into cached JNI method and field IDs and performs the calls.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/lormevik/view/PDFView", typeof (PDFView));

		/// <summary>
		/// Handle of the bound Java class, taken from the member table rather than looked up again
		/// on each call.
		/// </summary>
		internal static new IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Gives the base Java.Lang.Object this class's member table, so inherited JNI calls
		/// resolve against the bound Java class and not a base class.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType set where managed dispatch meets the Java body. When an
		/// instance's runtime type equals ThresholdType, the invoke helpers make an ordinary
		/// virtual JNI call. Otherwise they make a nonvirtual call into this class, so a managed
		/// subclass override that calls base reaches the Java implementation instead of re-entering
		/// itself.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// The managed type bound to the Java class, compared with GetType() by the invoke helpers
		/// to choose between virtual and nonvirtual calls.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used by the runtime to wrap a Java object that already exists. The transfer value says
		/// whether the new wrapper takes over the JNI reference it is given.
		/// </summary>
		protected PDFView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFView']/constructor[@name='PDFView' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register (".ctor", "(Landroid/content/Context;)V", "")]
		public unsafe PDFView (global::Android.Content.Context p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero handle means Java is constructing a managed subclass and has already bound
			// this peer, so allocating a second Java object must be skipped.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// The one JNI argument lives on the stack, so the call makes no managed
				// allocation.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null context reaches Java as a null reference.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// Allocates the Java object. When GetType() is a managed subclass, the object's
				// Java type is the one registered for that subclass, so Java virtual calls come
				// back to its overrides.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;)V", GetType (), __args);
				// The wrapper takes over the returned local reference and keeps its own reference
				// for the object's lifetime.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				// Runs the Java constructor on the allocated object. It must follow SetHandle,
				// because it uses this wrapper's handle.
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;)V", this, __args);
			} finally {
				// Keeps the context wrapper reachable until Java has used its handle, so a
				// collection in mid-call cannot release the reference being passed.
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Delegate for Java-to-managed dispatch of vClose, built once and then reused. The
		/// Register attribute on VClose names the getter below, and that name is the only reference
		/// to it, so warning 0169 about unused members is switched off around these helpers.
		/// </summary>
		static Delegate cb_vClose;
#pragma warning disable 0169
		/// <summary>
		/// Called by the runtime when it registers native methods for a managed subclass that
		/// overrides VClose.
		/// </summary>
		static Delegate GetVCloseHandler ()
		{
			// The delegate is built on first use and the same instance is returned afterwards.
			if (cb_vClose == null)
				cb_vClose = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_VClose);
			return cb_vClose;
		}

		/// <summary>
		/// Entry point when Java calls vClose on an object whose managed class overrides it.
		/// </summary>
		static void n_VClose (IntPtr jnienv, IntPtr native__this)
		{
			// Finds the existing managed peer for the Java this. DoNotTransfer leaves the caller's
			// reference with Java.
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// A virtual call, so the most derived managed override runs.
			__this.VClose ();
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFView']/method[@name='vClose' and count(parameter)=0]"
		[Register ("vClose", "()V", "GetVCloseHandler")]
		public virtual unsafe void VClose ()
		{
			try {
				// There are no arguments, so null stands for the argument array. The virtual or
				// nonvirtual choice is made from ThresholdType as described above.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("vClose.()V", this, null);
			} finally {
			}
		}

		/// <summary>
		/// Same lazily built dispatch delegate as for vClose, named in the Register attribute of
		/// VComputeScroll.
		/// </summary>
		static Delegate cb_vComputeScroll;
#pragma warning disable 0169
		static Delegate GetVComputeScrollHandler ()
		{
			// Built once per process and shared by all instances.
			if (cb_vComputeScroll == null)
				cb_vComputeScroll = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_VComputeScroll);
			return cb_vComputeScroll;
		}

		/// <summary>
		/// Java-to-managed path for vComputeScroll: resolves the peer without taking ownership and
		/// calls the possibly overridden method.
		/// </summary>
		static void n_VComputeScroll (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.VComputeScroll ();
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFView']/method[@name='vComputeScroll' and count(parameter)=0]"
		[Register ("vComputeScroll", "()V", "GetVComputeScrollHandler")]
		public virtual unsafe void VComputeScroll ()
		{
			try {
				// Forwards to the Java vComputeScroll. This wrapper has no instance fields, so any
				// scroll state is held by the Java object.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("vComputeScroll.()V", this, null);
			} finally {
			}
		}

		/// <summary>
		/// Dispatch delegate for vDraw. Its marshal signature takes one object reference and
		/// returns void.
		/// </summary>
		static Delegate cb_vDraw_Landroid_graphics_Canvas_;
#pragma warning disable 0169
		static Delegate GetVDraw_Landroid_graphics_Canvas_Handler ()
		{
			if (cb_vDraw_Landroid_graphics_Canvas_ == null)
				cb_vDraw_Landroid_graphics_Canvas_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_VDraw_Landroid_graphics_Canvas_);
			return cb_vDraw_Landroid_graphics_Canvas_;
		}

		/// <summary>
		/// Java-to-managed path for vDraw: both the peer and the canvas come in as references owned
		/// by the Java caller.
		/// </summary>
		static void n_VDraw_Landroid_graphics_Canvas_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The canvas wrapper is looked up with DoNotTransfer, because the reference belongs to
			// the Java caller and is valid only for this call.
			var p0 = global::Java.Lang.Object.GetObject<global::Android.Graphics.Canvas> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.VDraw (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFView']/method[@name='vDraw' and count(parameter)=1 and parameter[1][@type='android.graphics.Canvas']]"
		[Register ("vDraw", "(Landroid/graphics/Canvas;)V", "GetVDraw_Landroid_graphics_Canvas_Handler")]
		public virtual unsafe void VDraw (global::Android.Graphics.Canvas p0)
		{
			try {
				// One stack slot holds the canvas handle.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null canvas is passed to Java as a null reference.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// Calls the Java vDraw with the canvas handle.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("vDraw.(Landroid/graphics/Canvas;)V", this, __args);
			} finally {
				// Keeps the canvas wrapper alive until Java has used its handle.
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Dispatch delegate for vGetLock, typed to return an int to Java.
		/// </summary>
		static Delegate cb_vGetLock;
#pragma warning disable 0169
		static Delegate GetVGetLockHandler ()
		{
			if (cb_vGetLock == null)
				cb_vGetLock = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_VGetLock);
			return cb_vGetLock;
		}

		/// <summary>
		/// Returns the managed override's int straight to Java with no conversion.
		/// </summary>
		static int n_VGetLock (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The value passes through unchanged, with no range check on either side.
			int __ret = __this.VGetLock ();
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFView']/method[@name='vGetLock' and count(parameter)=0]"
		[Register ("vGetLock", "()I", "GetVGetLockHandler")]
		public virtual unsafe int VGetLock ()
		{
			try {
				// Returns the Java int as it is. Any meaning or range of the value is set only by
				// the Java side.
				var __rm = _members.InstanceMethods.InvokeVirtualInt32Method ("vGetLock.()I", this, null);
				return __rm;
			} finally {
			}
		}

		/// <summary>
		/// Dispatch delegate for vGetPage. Its marshal signature takes an int and returns an object
		/// reference.
		/// </summary>
		static Delegate cb_vGetPage_I;
#pragma warning disable 0169
		static Delegate GetVGetPage_IHandler ()
		{
			// Built once and cached, like the other handler delegates.
			if (cb_vGetPage_I == null)
				cb_vGetPage_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_L) n_VGetPage_I);
			return cb_vGetPage_I;
		}

		/// <summary>
		/// Java-to-managed path for vGetPage: the managed result has to become a JNI reference that
		/// Java can use.
		/// </summary>
		static IntPtr n_VGetPage_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// ToLocalJniHandle gives Java a fresh local reference to the returned page, or a null
			// reference when the override returns null.
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.VGetPage (p0));
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFView']/method[@name='vGetPage' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("vGetPage", "(I)Lcom/lormevik/view/PDFVPage;", "GetVGetPage_IHandler")]
		public virtual unsafe global::Com.Lormevik.View.PDFVPage VGetPage (int p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// The int argument is passed unchanged. Java returns a local reference, which may
				// be null.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("vGetPage.(I)Lcom/lormevik/view/PDFVPage;", this, __args);
				// TransferLocalRef lets the wrapper take over and release the returned local
				// reference. A null result becomes null, and a page that already has a managed
				// peer comes back as that same wrapper.
				return global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFVPage> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		/// <summary>
		/// Dispatch delegate for vGetPos. Its marshal signature takes two ints and returns an
		/// object reference.
		/// </summary>
		static Delegate cb_vGetPos_II;
#pragma warning disable 0169
		static Delegate GetVGetPos_IIHandler ()
		{
			if (cb_vGetPos_II == null)
				cb_vGetPos_II = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPII_L) n_VGetPos_II);
			return cb_vGetPos_II;
		}

		/// <summary>
		/// Java-to-managed path for vGetPos: both ints go to the override and its PDFPos comes back
		/// as a new local reference.
		/// </summary>
		static IntPtr n_VGetPos_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.VGetPos (p0, p1));
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFView']/method[@name='vGetPos' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
		[Register ("vGetPos", "(II)Lcom/lormevik/view/PDFView$PDFPos;", "GetVGetPos_IIHandler")]
		public virtual unsafe global::Com.Lormevik.View.PDFView.PDFPos VGetPos (int p0, int p1)
		{
			try {
				// Two stack slots hold the int arguments, in the order of the Java signature.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				// Java returns a PDFPos reference or null.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("vGetPos.(II)Lcom/lormevik/view/PDFView$PDFPos;", this, __args);
				// The returned local reference is taken over by the wrapper. The PDFPos fields are
				// not read until its properties are used.
				return global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView.PDFPos> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		/// <summary>
		/// Dispatch delegate for vGetScale, typed to return a float.
		/// </summary>
		static Delegate cb_vGetScale;
#pragma warning disable 0169
		static Delegate GetVGetScaleHandler ()
		{
			if (cb_vGetScale == null)
				cb_vGetScale = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_F) n_VGetScale);
			return cb_vGetScale;
		}

		/// <summary>
		/// Passes the override's float back to Java unchanged.
		/// </summary>
		static float n_VGetScale (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			float __ret = __this.VGetScale ();
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFView']/method[@name='vGetScale' and count(parameter)=0]"
		[Register ("vGetScale", "()F", "GetVGetScaleHandler")]
		public virtual unsafe float VGetScale ()
		{
			try {
				// Returns the Java float unchanged, with no range check on the managed side.
				var __rm = _members.InstanceMethods.InvokeVirtualSingleMethod ("vGetScale.()F", this, null);
				return __rm;
			} finally {
			}
		}

		/// <summary>
		/// Dispatch delegate for vGetWinH, typed to return an int.
		/// </summary>
		static Delegate cb_vGetWinH;
#pragma warning disable 0169
		static Delegate GetVGetWinHHandler ()
		{
			if (cb_vGetWinH == null)
				cb_vGetWinH = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_VGetWinH);
			return cb_vGetWinH;
		}

		/// <summary>
		/// Returns the override's int to Java unchanged.
		/// </summary>
		static int n_VGetWinH (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			int __ret = __this.VGetWinH ();
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFView']/method[@name='vGetWinH' and count(parameter)=0]"
		[Register ("vGetWinH", "()I", "GetVGetWinHHandler")]
		public virtual unsafe int VGetWinH ()
		{
			try {
				// Each read is a JNI call; nothing is cached in managed code, so the value tracks
				// the latest VResize on the Java side only if Java stores it there.
				var __rm = _members.InstanceMethods.InvokeVirtualInt32Method ("vGetWinH.()I", this, null);
				return __rm;
			} finally {
			}
		}

		/// <summary>
		/// Dispatch delegate for vGetWinW, built the same way as the one for vGetWinH.
		/// </summary>
		static Delegate cb_vGetWinW;
#pragma warning disable 0169
		static Delegate GetVGetWinWHandler ()
		{
			if (cb_vGetWinW == null)
				cb_vGetWinW = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_VGetWinW);
			return cb_vGetWinW;
		}

		/// <summary>
		/// Returns the override's int to Java unchanged.
		/// </summary>
		static int n_VGetWinW (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			int __ret = __this.VGetWinW ();
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFView']/method[@name='vGetWinW' and count(parameter)=0]"
		[Register ("vGetWinW", "()I", "GetVGetWinWHandler")]
		public virtual unsafe int VGetWinW ()
		{
			try {
				// A fresh JNI call on every read; callers that need the value often may keep a
				// local copy.
				var __rm = _members.InstanceMethods.InvokeVirtualInt32Method ("vGetWinW.()I", this, null);
				return __rm;
			} finally {
			}
		}

		/// <summary>
		/// Dispatch delegate for vGetX, typed to return an int.
		/// </summary>
		static Delegate cb_vGetX;
#pragma warning disable 0169
		static Delegate GetVGetXHandler ()
		{
			if (cb_vGetX == null)
				cb_vGetX = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_VGetX);
			return cb_vGetX;
		}

		/// <summary>
		/// Returns the override's int to Java unchanged.
		/// </summary>
		static int n_VGetX (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			int __ret = __this.VGetX ();
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFView']/method[@name='vGetX' and count(parameter)=0]"
		[Register ("vGetX", "()I", "GetVGetXHandler")]
		public virtual unsafe int VGetX ()
		{
			try {
				// Reads the Java value at call time, so it reflects any scroll that the Java side
				// has applied so far.
				var __rm = _members.InstanceMethods.InvokeVirtualInt32Method ("vGetX.()I", this, null);
				return __rm;
			} finally {
			}
		}

		/// <summary>
		/// Dispatch delegate for vGetY, built the same way as the one for vGetX.
		/// </summary>
		static Delegate cb_vGetY;
#pragma warning disable 0169
		static Delegate GetVGetYHandler ()
		{
			if (cb_vGetY == null)
				cb_vGetY = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_VGetY);
			return cb_vGetY;
		}

		/// <summary>
		/// Returns the override's int to Java unchanged.
		/// </summary>
		static int n_VGetY (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			int __ret = __this.VGetY ();
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFView']/method[@name='vGetY' and count(parameter)=0]"
		[Register ("vGetY", "()I", "GetVGetYHandler")]
		public virtual unsafe int VGetY ()
		{
			try {
				// Reads the Java value at call time. There is no managed cache to fall out of
				// step.
				var __rm = _members.InstanceMethods.InvokeVirtualInt32Method ("vGetY.()I", this, null);
				return __rm;
			} finally {
			}
		}

		/// <summary>
		/// Dispatch delegate for vGotoPage, taking one int.
		/// </summary>
		static Delegate cb_vGotoPage_I;
#pragma warning disable 0169
		static Delegate GetVGotoPage_IHandler ()
		{
			if (cb_vGotoPage_I == null)
				cb_vGotoPage_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_VGotoPage_I);
			return cb_vGotoPage_I;
		}

		/// <summary>
		/// Java-to-managed path for vGotoPage: the int goes unchanged to the possibly overridden
		/// method.
		/// </summary>
		static void n_VGotoPage_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.VGotoPage (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFView']/method[@name='vGotoPage' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("vGotoPage", "(I)V", "GetVGotoPage_IHandler")]
		public virtual unsafe void VGotoPage (int p0)
		{
			try {
				// The int goes into a single stack slot. No bound is checked on the managed side.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// Calls the Java vGotoPage with the int argument.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("vGotoPage.(I)V", this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Dispatch delegate for vOpen, whose marshal signature takes a reference, two ints and a
		/// reference.
		/// </summary>
		static Delegate cb_vOpen_Lcom_lormevik_pdf_Document_IILcom_lormevik_view_PDFView_PDFViewListener_;
#pragma warning disable 0169
		static Delegate GetVOpen_Lcom_lormevik_pdf_Document_IILcom_lormevik_view_PDFView_PDFViewListener_Handler ()
		{
			if (cb_vOpen_Lcom_lormevik_pdf_Document_IILcom_lormevik_view_PDFView_PDFViewListener_ == null)
				cb_vOpen_Lcom_lormevik_pdf_Document_IILcom_lormevik_view_PDFView_PDFViewListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLIIL_V) n_VOpen_Lcom_lormevik_pdf_Document_IILcom_lormevik_view_PDFView_PDFViewListener_);
			return cb_vOpen_Lcom_lormevik_pdf_Document_IILcom_lormevik_view_PDFView_PDFViewListener_;
		}

		/// <summary>
		/// Java-to-managed path for vOpen: converts the two references to managed wrappers and
		/// passes the ints unchanged.
		/// </summary>
		static void n_VOpen_Lcom_lormevik_pdf_Document_IILcom_lormevik_view_PDFView_PDFViewListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1, int p2, IntPtr native_p3)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The document is wrapped without taking ownership, because the reference stays the
			// caller's.
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Pdf.Document> (native_p0, JniHandleOwnership.DoNotTransfer);
			// Resolved as the listener interface. A Java listener with no managed peer is wrapped
			// by IPDFViewListenerInvoker, as named in the interface's Register attribute.
			var p3 = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView.IPDFViewListener> (native_p3, JniHandleOwnership.DoNotTransfer);
			__this.VOpen (p0, p1, p2, p3);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFView']/method[@name='vOpen' and count(parameter)=4 and parameter[1][@type='com.lormevik.pdf.Document'] and parameter[2][@type='int'] and parameter[3][@type='int'] and parameter[4][@type='com.lormevik.view.PDFView.PDFViewListener']]"
		[Register ("vOpen", "(Lcom/lormevik/pdf/Document;IILcom/lormevik/view/PDFView$PDFViewListener;)V", "GetVOpen_Lcom_lormevik_pdf_Document_IILcom_lormevik_view_PDFView_PDFViewListener_Handler")]
		public virtual unsafe void VOpen (global::Com.Lormevik.Pdf.Document p0, int p1, int p2, global::Com.Lormevik.View.PDFView.IPDFViewListener p3)
		{
			try {
				// p1 is the number of pages rendered ahead and p2 the background colour as ARGB.
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				// A null document reaches Java as a null reference. The same holds for a null
				// listener below.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue (p2);
				__args [3] = new JniArgumentValue ((p3 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p3).Handle);
				// One call passes all four arguments, in the order of the JNI signature.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("vOpen.(Lcom/lormevik/pdf/Document;IILcom/lormevik/view/PDFView$PDFViewListener;)V", this, __args);
			} finally {
				// Both the document and the listener wrappers are kept reachable until Java has
				// received their handles.
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p3);
			}
		}

		/// <summary>
		/// Dispatch delegate for vRenderSync, taking one object reference.
		/// </summary>
		static Delegate cb_vRenderSync_Lcom_lormevik_view_PDFVPage_;
#pragma warning disable 0169
		static Delegate GetVRenderSync_Lcom_lormevik_view_PDFVPage_Handler ()
		{
			if (cb_vRenderSync_Lcom_lormevik_view_PDFVPage_ == null)
				cb_vRenderSync_Lcom_lormevik_view_PDFVPage_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_VRenderSync_Lcom_lormevik_view_PDFVPage_);
			return cb_vRenderSync_Lcom_lormevik_view_PDFVPage_;
		}

		/// <summary>
		/// Java-to-managed path for vRenderSync: the page reference is wrapped without taking
		/// ownership.
		/// </summary>
		static void n_VRenderSync_Lcom_lormevik_view_PDFVPage_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFVPage> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.VRenderSync (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFView']/method[@name='vRenderSync' and count(parameter)=1 and parameter[1][@type='com.lormevik.view.PDFVPage']]"
		[Register ("vRenderSync", "(Lcom/lormevik/view/PDFVPage;)V", "GetVRenderSync_Lcom_lormevik_view_PDFVPage_Handler")]
		public virtual unsafe void VRenderSync (global::Com.Lormevik.View.PDFVPage p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null page is passed to Java as a null reference.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("vRenderSync.(Lcom/lormevik/view/PDFVPage;)V", this, __args);
			} finally {
				// Keeps the page wrapper alive until Java has used its handle.
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Dispatch delegate for vResize, taking two ints.
		/// </summary>
		static Delegate cb_vResize_II;
#pragma warning disable 0169
		static Delegate GetVResize_IIHandler ()
		{
			if (cb_vResize_II == null)
				cb_vResize_II = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPII_V) n_VResize_II);
			return cb_vResize_II;
		}

		/// <summary>
		/// Java-to-managed path for vResize: both ints are passed through unchanged.
		/// </summary>
		static void n_VResize_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.VResize (p0, p1);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFView']/method[@name='vResize' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
		[Register ("vResize", "(II)V", "GetVResize_IIHandler")]
		public virtual unsafe void VResize (int p0, int p1)
		{
			try {
				// Both ints go into stack slots in signature order. A zero or negative value is
				// passed on without a managed check.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				// Calls the Java vResize with both ints.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("vResize.(II)V", this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Dispatch delegate for vSetLock, taking one int.
		/// </summary>
		static Delegate cb_vSetLock_I;
#pragma warning disable 0169
		static Delegate GetVSetLock_IHandler ()
		{
			if (cb_vSetLock_I == null)
				cb_vSetLock_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_VSetLock_I);
			return cb_vSetLock_I;
		}

		/// <summary>
		/// Java-to-managed path for vSetLock: the int goes unchanged to the possibly overridden
		/// method.
		/// </summary>
		static void n_VSetLock_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.VSetLock (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFView']/method[@name='vSetLock' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("vSetLock", "(I)V", "GetVSetLock_IHandler")]
		public virtual unsafe void VSetLock (int p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// Any int is passed through. Which values Java accepts is decided only on the Java
				// side.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("vSetLock.(I)V", this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Dispatch delegate for vSetPos, taking a PDFPos reference and two ints.
		/// </summary>
		static Delegate cb_vSetPos_Lcom_lormevik_view_PDFView_PDFPos_II;
#pragma warning disable 0169
		static Delegate GetVSetPos_Lcom_lormevik_view_PDFView_PDFPos_IIHandler ()
		{
			if (cb_vSetPos_Lcom_lormevik_view_PDFView_PDFPos_II == null)
				cb_vSetPos_Lcom_lormevik_view_PDFView_PDFPos_II = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLII_V) n_VSetPos_Lcom_lormevik_view_PDFView_PDFPos_II);
			return cb_vSetPos_Lcom_lormevik_view_PDFView_PDFPos_II;
		}

		/// <summary>
		/// Java-to-managed path for vSetPos: the PDFPos reference is wrapped without ownership and
		/// the ints pass unchanged.
		/// </summary>
		static void n_VSetPos_Lcom_lormevik_view_PDFView_PDFPos_II (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1, int p2)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Yields the existing PDFPos wrapper if one exists, or a new one over the caller's
			// reference otherwise.
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView.PDFPos> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.VSetPos (p0, p1, p2);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFView']/method[@name='vSetPos' and count(parameter)=3 and parameter[1][@type='com.lormevik.view.PDFView.PDFPos'] and parameter[2][@type='int'] and parameter[3][@type='int']]"
		[Register ("vSetPos", "(Lcom/lormevik/view/PDFView$PDFPos;II)V", "GetVSetPos_Lcom_lormevik_view_PDFView_PDFPos_IIHandler")]
		public virtual unsafe void VSetPos (global::Com.Lormevik.View.PDFView.PDFPos p0, int p1, int p2)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				// A null PDFPos reaches Java as a null reference. The PDFPos fields are read by
				// Java itself, not copied here.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue (p2);
				// Calls the Java vSetPos with the reference and both ints in signature order.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("vSetPos.(Lcom/lormevik/view/PDFView$PDFPos;II)V", this, __args);
			} finally {
				// Keeps the PDFPos wrapper alive until Java has used its handle.
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Dispatch delegate for vSetScale, taking three floats.
		/// </summary>
		static Delegate cb_vSetScale_FFF;
#pragma warning disable 0169
		static Delegate GetVSetScale_FFFHandler ()
		{
			if (cb_vSetScale_FFF == null)
				cb_vSetScale_FFF = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPFFF_V) n_VSetScale_FFF);
			return cb_vSetScale_FFF;
		}

		/// <summary>
		/// Java-to-managed path for vSetScale: all three floats are passed through unchanged.
		/// </summary>
		static void n_VSetScale_FFF (IntPtr jnienv, IntPtr native__this, float p0, float p1, float p2)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.VSetScale (p0, p1, p2);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFView']/method[@name='vSetScale' and count(parameter)=3 and parameter[1][@type='float'] and parameter[2][@type='float'] and parameter[3][@type='float']]"
		[Register ("vSetScale", "(FFF)V", "GetVSetScale_FFFHandler")]
		public virtual unsafe void VSetScale (float p0, float p1, float p2)
		{
			try {
				// The three floats go into stack slots in order, with no conversion and no managed
				// range check.
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue (p2);
				// Calls the Java vSetScale with the three floats.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("vSetScale.(FFF)V", this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Dispatch delegate for vTouchEvent. Its marshal signature takes one reference and returns
		/// a boolean.
		/// </summary>
		static Delegate cb_vTouchEvent_Landroid_view_MotionEvent_;
#pragma warning disable 0169
		static Delegate GetVTouchEvent_Landroid_view_MotionEvent_Handler ()
		{
			if (cb_vTouchEvent_Landroid_view_MotionEvent_ == null)
				cb_vTouchEvent_Landroid_view_MotionEvent_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_Z) n_VTouchEvent_Landroid_view_MotionEvent_);
			return cb_vTouchEvent_Landroid_view_MotionEvent_;
		}

		/// <summary>
		/// Java-to-managed path for vTouchEvent: the override's bool becomes the Java method's
		/// result.
		/// </summary>
		static bool n_VTouchEvent_Landroid_view_MotionEvent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var p0 = global::Java.Lang.Object.GetObject<global::Android.Views.MotionEvent> (native_p0, JniHandleOwnership.DoNotTransfer);
			// The managed override decides the boolean that Java receives.
			bool __ret = __this.VTouchEvent (p0);
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFView']/method[@name='vTouchEvent' and count(parameter)=1 and parameter[1][@type='android.view.MotionEvent']]"
		[Register ("vTouchEvent", "(Landroid/view/MotionEvent;)Z", "GetVTouchEvent_Landroid_view_MotionEvent_Handler")]
		public virtual unsafe bool VTouchEvent (global::Android.Views.MotionEvent p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null motion event is passed to Java as a null reference.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// Returns the Java boolean unchanged.
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("vTouchEvent.(Landroid/view/MotionEvent;)Z", this, __args);
				return __rm;
			} finally {
				// Keeps the event wrapper alive until Java has used its handle.
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// A position in the document: the page number and a point in PDF coordinates on that page.
		/// </summary>
		[global::Android.Runtime.Register ("com/lormevik/view/PDFView$PDFPos", DoNotGenerateAcw=true)]
		public class PDFPos : global::Java.Lang.Object {
			/// <summary>
			/// Member table for the nested Java class. It is separate from the outer one, so field
			/// and method IDs are looked up on PDFPos itself.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/lormevik/view/PDFView$PDFPos", typeof (PDFPos));

			/// <summary>
			/// Handle of the nested Java class, taken from its own member table.
			/// </summary>
			internal static new IntPtr class_ref {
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
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Used by the runtime to wrap an existing PDFPos, such as one returned by VGetPos.
			/// </summary>
			protected PDFPos (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFView.PDFPos']/field[@name='pageno']"
			[Register ("pageno")]
			public int Pageno {
				get {
					// The field key is the name plus its JNI type code ("I" for int). The member
					// table caches the field ID after the first lookup.
					const string __id = "pageno.I";

					// Reads the live Java field on every access, so a change made by Java is seen
					// at once.
					var __v = _members.InstanceFields.GetInt32Value (__id, this);
					return __v;
				}
				// Writes the Java field directly. There is no managed backing field to keep in
				// step.
				set {
					const string __id = "pageno.I";

					try {
						// Stores the int as it is, with no range check against the document's page
						// count.
						_members.InstanceFields.SetValue (__id, this, value);
					} finally {
					}
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFView.PDFPos']/field[@name='x']"
			[Register ("x")]
			public float X {
				get {
					// "F" marks a Java float field.
					const string __id = "x.F";

					// A JNI read on each access, so repeated reads in a loop cost one call each.
					var __v = _members.InstanceFields.GetSingleValue (__id, this);
					return __v;
				}
				set {
					const string __id = "x.F";

					try {
						// Writes the float straight into the Java object.
						_members.InstanceFields.SetValue (__id, this, value);
					} finally {
					}
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFView.PDFPos']/field[@name='y']"
			[Register ("y")]
			public float Y {
				get {
					// Same live-field pattern as X, for the float field y.
					const string __id = "y.F";

					var __v = _members.InstanceFields.GetSingleValue (__id, this);
					return __v;
				}
				set {
					const string __id = "y.F";

					try {
						// Writes the float straight into the Java object.
						_members.InstanceFields.SetValue (__id, this, value);
					} finally {
					}
				}
			}

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFView.PDFPos']/constructor[@name='PDFPos' and count(parameter)=0]"
			[Register (".ctor", "()V", "")]
			public unsafe PDFPos () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// Skips allocation when Java is constructing a managed subclass and the peer is
				// already bound.
				if (Handle != IntPtr.Zero)
					return;

				try {
					// Runs the Java no-argument constructor, or allocates the registered Java type
					// when GetType() is a subclass. No argument array is needed.
					var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
					// The wrapper takes over the new object's local reference.
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					// Completes construction. It must come after SetHandle.
					_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
				} finally {
				}
			}
		}

		/// <summary>
		/// Receives the view's gestures, page changes and redraw requests. The view calls it on the
		/// thread that delivers the touch events; OnPDFInvalidate may also come from a render thread.
		/// </summary>
		// Metadata.xml XPath interface reference: path="/api/package[@name='com.lormevik.view']/interface[@name='PDFView.PDFViewListener']"
		[Register ("com/lormevik/view/PDFView$PDFViewListener", "", "Com.Lormevik.View.PDFView/IPDFViewListenerInvoker")]
		public interface IPDFViewListener : IJavaObject {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/interface[@name='PDFView.PDFViewListener']/method[@name='OnPDFDoubleTapped' and count(parameter)=2 and parameter[1][@type='float'] and parameter[2][@type='float']]"
			[Register ("OnPDFDoubleTapped", "(FF)Z", "GetOnPDFDoubleTapped_FFHandler:Com.Lormevik.View.PDFView/IPDFViewListenerInvoker, SelmeRia-Xamarin")]
			bool OnPDFDoubleTapped (float p0, float p1);

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/interface[@name='PDFView.PDFViewListener']/method[@name='OnPDFFound' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("OnPDFFound", "(Z)V", "GetOnPDFFound_ZHandler:Com.Lormevik.View.PDFView/IPDFViewListenerInvoker, SelmeRia-Xamarin")]
			void OnPDFFound (bool p0);

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/interface[@name='PDFView.PDFViewListener']/method[@name='OnPDFInvalidate' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("OnPDFInvalidate", "(Z)V", "GetOnPDFInvalidate_ZHandler:Com.Lormevik.View.PDFView/IPDFViewListenerInvoker, SelmeRia-Xamarin")]
			void OnPDFInvalidate (bool p0);

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/interface[@name='PDFView.PDFViewListener']/method[@name='OnPDFLongPressed' and count(parameter)=2 and parameter[1][@type='float'] and parameter[2][@type='float']]"
			[Register ("OnPDFLongPressed", "(FF)V", "GetOnPDFLongPressed_FFHandler:Com.Lormevik.View.PDFView/IPDFViewListenerInvoker, SelmeRia-Xamarin")]
			void OnPDFLongPressed (float p0, float p1);

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/interface[@name='PDFView.PDFViewListener']/method[@name='OnPDFPageChanged' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("OnPDFPageChanged", "(I)V", "GetOnPDFPageChanged_IHandler:Com.Lormevik.View.PDFView/IPDFViewListenerInvoker, SelmeRia-Xamarin")]
			void OnPDFPageChanged (int p0);

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/interface[@name='PDFView.PDFViewListener']/method[@name='OnPDFPageDisplayed' and count(parameter)=2 and parameter[1][@type='android.graphics.Canvas'] and parameter[2][@type='com.lormevik.view.PDFVPage']]"
			[Register ("OnPDFPageDisplayed", "(Landroid/graphics/Canvas;Lcom/lormevik/view/PDFVPage;)V", "GetOnPDFPageDisplayed_Landroid_graphics_Canvas_Lcom_lormevik_view_PDFVPage_Handler:Com.Lormevik.View.PDFView/IPDFViewListenerInvoker, SelmeRia-Xamarin")]
			void OnPDFPageDisplayed (global::Android.Graphics.Canvas p0, global::Com.Lormevik.View.PDFVPage p1);

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/interface[@name='PDFView.PDFViewListener']/method[@name='OnPDFPageRendered' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("OnPDFPageRendered", "(I)V", "GetOnPDFPageRendered_IHandler:Com.Lormevik.View.PDFView/IPDFViewListenerInvoker, SelmeRia-Xamarin")]
			void OnPDFPageRendered (int p0);

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/interface[@name='PDFView.PDFViewListener']/method[@name='OnPDFSelectEnd' and count(parameter)=0]"
			[Register ("OnPDFSelectEnd", "()V", "GetOnPDFSelectEndHandler:Com.Lormevik.View.PDFView/IPDFViewListenerInvoker, SelmeRia-Xamarin")]
			void OnPDFSelectEnd ();

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/interface[@name='PDFView.PDFViewListener']/method[@name='OnPDFSelecting' and count(parameter)=3 and parameter[1][@type='android.graphics.Canvas'] and parameter[2][@type='int[]'] and parameter[3][@type='int[]']]"
			[Register ("OnPDFSelecting", "(Landroid/graphics/Canvas;[I[I)V", "GetOnPDFSelecting_Landroid_graphics_Canvas_arrayIarrayIHandler:Com.Lormevik.View.PDFView/IPDFViewListenerInvoker, SelmeRia-Xamarin")]
			void OnPDFSelecting (global::Android.Graphics.Canvas p0, int[] p1, int[] p2);

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/interface[@name='PDFView.PDFViewListener']/method[@name='OnPDFShowPressed' and count(parameter)=2 and parameter[1][@type='float'] and parameter[2][@type='float']]"
			[Register ("OnPDFShowPressed", "(FF)V", "GetOnPDFShowPressed_FFHandler:Com.Lormevik.View.PDFView/IPDFViewListenerInvoker, SelmeRia-Xamarin")]
			void OnPDFShowPressed (float p0, float p1);

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/interface[@name='PDFView.PDFViewListener']/method[@name='OnPDFSingleTapped' and count(parameter)=2 and parameter[1][@type='float'] and parameter[2][@type='float']]"
			[Register ("OnPDFSingleTapped", "(FF)Z", "GetOnPDFSingleTapped_FFHandler:Com.Lormevik.View.PDFView/IPDFViewListenerInvoker, SelmeRia-Xamarin")]
			bool OnPDFSingleTapped (float p0, float p1);

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/interface[@name='PDFView.PDFViewListener']/method[@name='OnPDFZoomEnd' and count(parameter)=0]"
			[Register ("OnPDFZoomEnd", "()V", "GetOnPDFZoomEndHandler:Com.Lormevik.View.PDFView/IPDFViewListenerInvoker, SelmeRia-Xamarin")]
			void OnPDFZoomEnd ();

			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/interface[@name='PDFView.PDFViewListener']/method[@name='OnPDFZoomStart' and count(parameter)=0]"
			[Register ("OnPDFZoomStart", "()V", "GetOnPDFZoomStartHandler:Com.Lormevik.View.PDFView/IPDFViewListenerInvoker, SelmeRia-Xamarin")]
			void OnPDFZoomStart ();
		}

		/// <summary>
		/// Wraps a Java listener that has no managed peer and forwards each call through JNI.
		/// </summary>
		[global::Android.Runtime.Register ("com/lormevik/view/PDFView$PDFViewListener", DoNotGenerateAcw=true)]
		internal class IPDFViewListenerInvoker : global::Java.Lang.Object, IPDFViewListener {
			/// <summary>
			/// Member table keyed to the listener interface. Here it serves for the interface class
			/// handle and ThresholdType; calls go through per-instance method IDs instead.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/lormevik/view/PDFView$PDFViewListener", typeof (IPDFViewListenerInvoker));

			/// <summary>
			/// Handle of the interface class, used only by Validate for the instance-of check.
			/// </summary>
			static IntPtr java_class_ref {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				// Gives the base Java.Lang.Object the interface's member table.
				get { return _members; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override IntPtr ThresholdClass {
				// Returns the concrete class of the wrapped object rather than the interface,
				// matching the class the method IDs are resolved against.
				get { return class_ref; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				// The invoker type itself, as taken from the member table.
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Global reference to the wrapped object's concrete Java class. It is set in the
			/// constructor, cleared in Dispose, and used for every GetMethodID below.
			/// </summary>
			IntPtr class_ref;

			/// <summary>
			/// Returns the managed object for a Java handle, typed as the listener interface. The
			/// runtime creates an invoker when no managed peer exists.
			/// </summary>
			public static new global::Com.Lormevik.View.PDFView.IPDFViewListener GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView.IPDFViewListener> (handle, transfer);
			}

			/// <summary>
			/// Runs as the base constructor's argument, so a wrong object is rejected before any
			/// wrapper state exists.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				// Any handle that is not an instance of the listener interface causes an
				// InvalidCastException naming the object's actual class.
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "com.lormevik.view.PDFView.PDFViewListener"));
				// The handle is returned unchanged, so the base constructor wraps exactly what was
				// checked.
				return handle;
			}

			/// <summary>
			/// Releases the class reference before the base disposal releases the object handle.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				// The zero check and the reset below make a second Dispose skip the delete, so the
				// global reference is never freed twice.
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				// After this point, calling a listener method would try to resolve its ID against
				// a zero class handle.
				this.class_ref = IntPtr.Zero;
				// The base disposal releases the wrapped object's own reference.
				base.Dispose (disposing);
			}

			/// <summary>
			/// The base constructor runs after Validate, so Handle below refers to an object
			/// already known to implement the interface.
			/// </summary>
			public IPDFViewListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				// GetObjectClass returns a local reference that is valid only in the current JNI
				// frame.
				IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
				// Promoted to a global reference so it stays valid across threads and later calls,
				// such as OnPDFInvalidate from a render thread.
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				// Drops the local reference at once to avoid filling the local reference table.
				JNIEnv.DeleteLocalRef (local_ref);
			}

			/// <summary>
			/// Delegate used when a managed class implements the listener and Java calls
			/// OnPDFDoubleTapped. It is named in the interface's Register attribute.
			/// </summary>
			static Delegate cb_OnPDFDoubleTapped_FF;
#pragma warning disable 0169
			static Delegate GetOnPDFDoubleTapped_FFHandler ()
			{
				// Built once and shared by every managed implementation.
				if (cb_OnPDFDoubleTapped_FF == null)
					cb_OnPDFDoubleTapped_FF = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPFF_Z) n_OnPDFDoubleTapped_FF);
				return cb_OnPDFDoubleTapped_FF;
			}

			/// <summary>
			/// Java-to-managed path: finds the managed implementation and returns its bool to Java.
			/// </summary>
			static bool n_OnPDFDoubleTapped_FF (IntPtr jnienv, IntPtr native__this, float p0, float p1)
			{
				// Resolves the implementation as the interface without taking ownership of the
				// caller's reference.
				var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView.IPDFViewListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// The implementation's result becomes the Java method's return value.
				bool __ret = __this.OnPDFDoubleTapped (p0, p1);
				return __ret;
			}
#pragma warning restore 0169

			/// <summary>
			/// Method ID cached per invoker instance. It stays zero until the first call, then is
			/// resolved against that object's class.
			/// </summary>
			IntPtr id_OnPDFDoubleTapped_FF;
			public unsafe bool OnPDFDoubleTapped (float p0, float p1)
			{
				// Looked up by name and signature on the concrete class, so the Java object's own
				// implementation is called.
				if (id_OnPDFDoubleTapped_FF == IntPtr.Zero)
					id_OnPDFDoubleTapped_FF = JNIEnv.GetMethodID (class_ref, "OnPDFDoubleTapped", "(FF)Z");
				// The two floats go into stack slots in signature order.
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (p0);
				__args [1] = new JValue (p1);
				// Returns the Java implementation's boolean to the managed caller.
				var __ret = JNIEnv.CallBooleanMethod (((global::Java.Lang.Object) this).Handle, id_OnPDFDoubleTapped_FF, __args);
				return __ret;
			}

			static Delegate cb_OnPDFFound_Z;
#pragma warning disable 0169
			static Delegate GetOnPDFFound_ZHandler ()
			{
				if (cb_OnPDFFound_Z == null)
					cb_OnPDFFound_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_OnPDFFound_Z);
				return cb_OnPDFFound_Z;
			}

			/// <summary>
			/// Java-to-managed path for OnPDFFound: the JNI boolean comes in as a bool and goes to
			/// the managed implementation.
			/// </summary>
			static void n_OnPDFFound_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView.IPDFViewListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnPDFFound (p0);
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance method ID, resolved lazily like the others.
			/// </summary>
			IntPtr id_OnPDFFound_Z;
			public unsafe void OnPDFFound (bool p0)
			{
				if (id_OnPDFFound_Z == IntPtr.Zero)
					id_OnPDFFound_Z = JNIEnv.GetMethodID (class_ref, "OnPDFFound", "(Z)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				// Calls the Java implementation with the single boolean.
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_OnPDFFound_Z, __args);
			}

			static Delegate cb_OnPDFInvalidate_Z;
#pragma warning disable 0169
			static Delegate GetOnPDFInvalidate_ZHandler ()
			{
				if (cb_OnPDFInvalidate_Z == null)
					cb_OnPDFInvalidate_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_OnPDFInvalidate_Z);
				return cb_OnPDFInvalidate_Z;
			}

			/// <summary>
			/// Java-to-managed path for OnPDFInvalidate: the bool goes straight to the managed
			/// implementation on whatever thread made the Java call.
			/// </summary>
			static void n_OnPDFInvalidate_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView.IPDFViewListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnPDFInvalidate (p0);
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance method ID, resolved lazily like the others.
			/// </summary>
			IntPtr id_OnPDFInvalidate_Z;
			public unsafe void OnPDFInvalidate (bool p0)
			{
				if (id_OnPDFInvalidate_Z == IntPtr.Zero)
					id_OnPDFInvalidate_Z = JNIEnv.GetMethodID (class_ref, "OnPDFInvalidate", "(Z)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				// Calls the Java implementation with the single boolean.
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_OnPDFInvalidate_Z, __args);
			}

			static Delegate cb_OnPDFLongPressed_FF;
#pragma warning disable 0169
			static Delegate GetOnPDFLongPressed_FFHandler ()
			{
				if (cb_OnPDFLongPressed_FF == null)
					cb_OnPDFLongPressed_FF = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPFF_V) n_OnPDFLongPressed_FF);
				return cb_OnPDFLongPressed_FF;
			}

			/// <summary>
			/// Java-to-managed path for OnPDFLongPressed: both floats are passed through unchanged.
			/// </summary>
			static void n_OnPDFLongPressed_FF (IntPtr jnienv, IntPtr native__this, float p0, float p1)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView.IPDFViewListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnPDFLongPressed (p0, p1);
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance method ID for OnPDFLongPressed, resolved on first use.
			/// </summary>
			IntPtr id_OnPDFLongPressed_FF;
			public unsafe void OnPDFLongPressed (float p0, float p1)
			{
				if (id_OnPDFLongPressed_FF == IntPtr.Zero)
					id_OnPDFLongPressed_FF = JNIEnv.GetMethodID (class_ref, "OnPDFLongPressed", "(FF)V");
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (p0);
				__args [1] = new JValue (p1);
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_OnPDFLongPressed_FF, __args);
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
			/// Java-to-managed path for OnPDFPageChanged: the int is passed through unchanged.
			/// </summary>
			static void n_OnPDFPageChanged_I (IntPtr jnienv, IntPtr native__this, int p0)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView.IPDFViewListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnPDFPageChanged (p0);
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance method ID for OnPDFPageChanged, resolved on first use.
			/// </summary>
			IntPtr id_OnPDFPageChanged_I;
			public unsafe void OnPDFPageChanged (int p0)
			{
				if (id_OnPDFPageChanged_I == IntPtr.Zero)
					id_OnPDFPageChanged_I = JNIEnv.GetMethodID (class_ref, "OnPDFPageChanged", "(I)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_OnPDFPageChanged_I, __args);
			}

			static Delegate cb_OnPDFPageDisplayed_Landroid_graphics_Canvas_Lcom_lormevik_view_PDFVPage_;
#pragma warning disable 0169
			static Delegate GetOnPDFPageDisplayed_Landroid_graphics_Canvas_Lcom_lormevik_view_PDFVPage_Handler ()
			{
				if (cb_OnPDFPageDisplayed_Landroid_graphics_Canvas_Lcom_lormevik_view_PDFVPage_ == null)
					cb_OnPDFPageDisplayed_Landroid_graphics_Canvas_Lcom_lormevik_view_PDFVPage_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnPDFPageDisplayed_Landroid_graphics_Canvas_Lcom_lormevik_view_PDFVPage_);
				return cb_OnPDFPageDisplayed_Landroid_graphics_Canvas_Lcom_lormevik_view_PDFVPage_;
			}

			/// <summary>
			/// Java-to-managed path for OnPDFPageDisplayed: wraps the canvas and the page without
			/// taking ownership of either reference.
			/// </summary>
			static void n_OnPDFPageDisplayed_Landroid_graphics_Canvas_Lcom_lormevik_view_PDFVPage_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView.IPDFViewListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// The canvas wrapper is valid only during this call, because the reference belongs
				// to the Java caller.
				var p0 = global::Java.Lang.Object.GetObject<global::Android.Graphics.Canvas> (native_p0, JniHandleOwnership.DoNotTransfer);
				var p1 = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFVPage> (native_p1, JniHandleOwnership.DoNotTransfer);
				__this.OnPDFPageDisplayed (p0, p1);
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance method ID for OnPDFPageDisplayed, resolved on first use.
			/// </summary>
			IntPtr id_OnPDFPageDisplayed_Landroid_graphics_Canvas_Lcom_lormevik_view_PDFVPage_;
			public unsafe void OnPDFPageDisplayed (global::Android.Graphics.Canvas p0, global::Com.Lormevik.View.PDFVPage p1)
			{
				if (id_OnPDFPageDisplayed_Landroid_graphics_Canvas_Lcom_lormevik_view_PDFVPage_ == IntPtr.Zero)
					id_OnPDFPageDisplayed_Landroid_graphics_Canvas_Lcom_lormevik_view_PDFVPage_ = JNIEnv.GetMethodID (class_ref, "OnPDFPageDisplayed", "(Landroid/graphics/Canvas;Lcom/lormevik/view/PDFVPage;)V");
				JValue* __args = stackalloc JValue [2];
				// A null canvas or page is passed to Java as a null reference.
				__args [0] = new JValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				// Calls the Java implementation with both references. The invoker does not keep
				// either wrapper alive after the call.
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_OnPDFPageDisplayed_Landroid_graphics_Canvas_Lcom_lormevik_view_PDFVPage_, __args);
			}

			/// <summary>
			/// Delegate for Java-to-managed dispatch of OnPDFPageRendered, taking one int.
			/// </summary>
			static Delegate cb_OnPDFPageRendered_I;
#pragma warning disable 0169
			static Delegate GetOnPDFPageRendered_IHandler ()
			{
				if (cb_OnPDFPageRendered_I == null)
					cb_OnPDFPageRendered_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_OnPDFPageRendered_I);
				return cb_OnPDFPageRendered_I;
			}

			/// <summary>
			/// Java-to-managed path for OnPDFPageRendered: the int is passed through unchanged.
			/// </summary>
			static void n_OnPDFPageRendered_I (IntPtr jnienv, IntPtr native__this, int p0)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView.IPDFViewListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnPDFPageRendered (p0);
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance method ID for OnPDFPageRendered, resolved on first use.
			/// </summary>
			IntPtr id_OnPDFPageRendered_I;
			public unsafe void OnPDFPageRendered (int p0)
			{
				if (id_OnPDFPageRendered_I == IntPtr.Zero)
					id_OnPDFPageRendered_I = JNIEnv.GetMethodID (class_ref, "OnPDFPageRendered", "(I)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_OnPDFPageRendered_I, __args);
			}

			static Delegate cb_OnPDFSelectEnd;
#pragma warning disable 0169
			static Delegate GetOnPDFSelectEndHandler ()
			{
				if (cb_OnPDFSelectEnd == null)
					cb_OnPDFSelectEnd = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnPDFSelectEnd);
				return cb_OnPDFSelectEnd;
			}

			/// <summary>
			/// Java-to-managed path for OnPDFSelectEnd, with no arguments to convert.
			/// </summary>
			static void n_OnPDFSelectEnd (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView.IPDFViewListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnPDFSelectEnd ();
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance method ID for OnPDFSelectEnd, resolved on first use.
			/// </summary>
			IntPtr id_OnPDFSelectEnd;
			public unsafe void OnPDFSelectEnd ()
			{
				if (id_OnPDFSelectEnd == IntPtr.Zero)
					id_OnPDFSelectEnd = JNIEnv.GetMethodID (class_ref, "OnPDFSelectEnd", "()V");
				// There are no arguments, so the CallVoidMethod overload without an argument array
				// is used.
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_OnPDFSelectEnd);
			}

			static Delegate cb_OnPDFSelecting_Landroid_graphics_Canvas_arrayIarrayI;
#pragma warning disable 0169
			static Delegate GetOnPDFSelecting_Landroid_graphics_Canvas_arrayIarrayIHandler ()
			{
				if (cb_OnPDFSelecting_Landroid_graphics_Canvas_arrayIarrayI == null)
					cb_OnPDFSelecting_Landroid_graphics_Canvas_arrayIarrayI = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_V) n_OnPDFSelecting_Landroid_graphics_Canvas_arrayIarrayI);
				return cb_OnPDFSelecting_Landroid_graphics_Canvas_arrayIarrayI;
			}

			/// <summary>
			/// Java-to-managed path for OnPDFSelecting. The two int arrays are copied into managed
			/// arrays before the call and copied back after it.
			/// </summary>
			static void n_OnPDFSelecting_Landroid_graphics_Canvas_arrayIarrayI (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView.IPDFViewListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				var p0 = global::Java.Lang.Object.GetObject<global::Android.Graphics.Canvas> (native_p0, JniHandleOwnership.DoNotTransfer);
				// GetArray copies the Java int array into a new managed array. A null Java array
				// gives null.
				var p1 = (int[]) JNIEnv.GetArray (native_p1, JniHandleOwnership.DoNotTransfer, typeof (int));
				var p2 = (int[]) JNIEnv.GetArray (native_p2, JniHandleOwnership.DoNotTransfer, typeof (int));
				// The implementation works on the managed copies, not the Java arrays.
				__this.OnPDFSelecting (p0, p1, p2);
				// Copies edits back so the Java caller sees them. For example, if the
				// implementation sets p1[0] to 5, the Java array holds 5 when the call returns. A
				// null array is skipped.
				if (p1 != null)
					JNIEnv.CopyArray (p1, native_p1);
				// The same copy-back happens for the second array.
				if (p2 != null)
					JNIEnv.CopyArray (p2, native_p2);
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance method ID for OnPDFSelecting, resolved on first use.
			/// </summary>
			IntPtr id_OnPDFSelecting_Landroid_graphics_Canvas_arrayIarrayI;
			public unsafe void OnPDFSelecting (global::Android.Graphics.Canvas p0, int[] p1, int[] p2)
			{
				if (id_OnPDFSelecting_Landroid_graphics_Canvas_arrayIarrayI == IntPtr.Zero)
					id_OnPDFSelecting_Landroid_graphics_Canvas_arrayIarrayI = JNIEnv.GetMethodID (class_ref, "OnPDFSelecting", "(Landroid/graphics/Canvas;[I[I)V");
				// Each managed array is copied into a new Java array before the call, because Java
				// cannot read managed memory directly.
				IntPtr native_p1 = JNIEnv.NewArray (p1);
				IntPtr native_p2 = JNIEnv.NewArray (p2);
				JValue* __args = stackalloc JValue [3];
				__args [0] = new JValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JValue (native_p1);
				__args [2] = new JValue (native_p2);
				// The Java implementation receives the canvas and the two Java array copies.
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_OnPDFSelecting_Landroid_graphics_Canvas_arrayIarrayI, __args);
				// After the call, any values the Java implementation wrote are copied back into
				// the caller's managed array, so it works like an in/out buffer.
				if (p1 != null) {
					JNIEnv.CopyArray (native_p1, p1);
					// The temporary Java array is freed once its contents have been copied back.
					JNIEnv.DeleteLocalRef (native_p1);
				}
				// The second array gets the same copy-back and release. Null arrays skip both
				// steps.
				if (p2 != null) {
					JNIEnv.CopyArray (native_p2, p2);
					JNIEnv.DeleteLocalRef (native_p2);
				}
			}

			/// <summary>
			/// Delegate for Java-to-managed dispatch of OnPDFShowPressed, taking two floats.
			/// </summary>
			static Delegate cb_OnPDFShowPressed_FF;
#pragma warning disable 0169
			static Delegate GetOnPDFShowPressed_FFHandler ()
			{
				if (cb_OnPDFShowPressed_FF == null)
					cb_OnPDFShowPressed_FF = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPFF_V) n_OnPDFShowPressed_FF);
				return cb_OnPDFShowPressed_FF;
			}

			/// <summary>
			/// Java-to-managed path for OnPDFShowPressed: both floats are passed through unchanged.
			/// </summary>
			static void n_OnPDFShowPressed_FF (IntPtr jnienv, IntPtr native__this, float p0, float p1)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView.IPDFViewListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnPDFShowPressed (p0, p1);
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance method ID for OnPDFShowPressed, resolved on first use.
			/// </summary>
			IntPtr id_OnPDFShowPressed_FF;
			public unsafe void OnPDFShowPressed (float p0, float p1)
			{
				if (id_OnPDFShowPressed_FF == IntPtr.Zero)
					id_OnPDFShowPressed_FF = JNIEnv.GetMethodID (class_ref, "OnPDFShowPressed", "(FF)V");
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (p0);
				__args [1] = new JValue (p1);
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_OnPDFShowPressed_FF, __args);
			}

			/// <summary>
			/// Delegate for OnPDFSingleTapped. Its marshal signature takes two floats and returns a
			/// boolean to Java.
			/// </summary>
			static Delegate cb_OnPDFSingleTapped_FF;
#pragma warning disable 0169
			static Delegate GetOnPDFSingleTapped_FFHandler ()
			{
				if (cb_OnPDFSingleTapped_FF == null)
					cb_OnPDFSingleTapped_FF = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPFF_Z) n_OnPDFSingleTapped_FF);
				return cb_OnPDFSingleTapped_FF;
			}

			/// <summary>
			/// Java-to-managed path: the managed implementation's bool becomes the Java method's
			/// result.
			/// </summary>
			static bool n_OnPDFSingleTapped_FF (IntPtr jnienv, IntPtr native__this, float p0, float p1)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView.IPDFViewListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				bool __ret = __this.OnPDFSingleTapped (p0, p1);
				return __ret;
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance method ID for OnPDFSingleTapped, resolved on first use.
			/// </summary>
			IntPtr id_OnPDFSingleTapped_FF;
			public unsafe bool OnPDFSingleTapped (float p0, float p1)
			{
				if (id_OnPDFSingleTapped_FF == IntPtr.Zero)
					id_OnPDFSingleTapped_FF = JNIEnv.GetMethodID (class_ref, "OnPDFSingleTapped", "(FF)Z");
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (p0);
				__args [1] = new JValue (p1);
				// Returns the Java implementation's boolean to the managed caller.
				var __ret = JNIEnv.CallBooleanMethod (((global::Java.Lang.Object) this).Handle, id_OnPDFSingleTapped_FF, __args);
				return __ret;
			}

			/// <summary>
			/// Delegate for Java-to-managed dispatch of OnPDFZoomEnd, with no arguments.
			/// </summary>
			static Delegate cb_OnPDFZoomEnd;
#pragma warning disable 0169
			static Delegate GetOnPDFZoomEndHandler ()
			{
				if (cb_OnPDFZoomEnd == null)
					cb_OnPDFZoomEnd = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnPDFZoomEnd);
				return cb_OnPDFZoomEnd;
			}

			/// <summary>
			/// Java-to-managed path for OnPDFZoomEnd: resolves the implementation and calls it.
			/// </summary>
			static void n_OnPDFZoomEnd (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView.IPDFViewListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnPDFZoomEnd ();
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance method ID for OnPDFZoomEnd, resolved on first use.
			/// </summary>
			IntPtr id_OnPDFZoomEnd;
			public unsafe void OnPDFZoomEnd ()
			{
				if (id_OnPDFZoomEnd == IntPtr.Zero)
					id_OnPDFZoomEnd = JNIEnv.GetMethodID (class_ref, "OnPDFZoomEnd", "()V");
				// Called without an argument array, because the signature takes none.
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_OnPDFZoomEnd);
			}

			/// <summary>
			/// Delegate for Java-to-managed dispatch of OnPDFZoomStart, with no arguments.
			/// </summary>
			static Delegate cb_OnPDFZoomStart;
#pragma warning disable 0169
			static Delegate GetOnPDFZoomStartHandler ()
			{
				if (cb_OnPDFZoomStart == null)
					cb_OnPDFZoomStart = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnPDFZoomStart);
				return cb_OnPDFZoomStart;
			}

			/// <summary>
			/// Java-to-managed path for OnPDFZoomStart: resolves the implementation and calls it.
			/// </summary>
			static void n_OnPDFZoomStart (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.PDFView.IPDFViewListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnPDFZoomStart ();
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance method ID for OnPDFZoomStart, resolved on first use.
			/// </summary>
			IntPtr id_OnPDFZoomStart;
			public unsafe void OnPDFZoomStart ()
			{
				if (id_OnPDFZoomStart == IntPtr.Zero)
					id_OnPDFZoomStart = JNIEnv.GetMethodID (class_ref, "OnPDFZoomStart", "()V");
				// Called without an argument array, because the signature takes none.
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_OnPDFZoomStart);
			}
		}
	}
}
