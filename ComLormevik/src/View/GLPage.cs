/*
 * Exposes the Java class com/lormevik/view/GLPage to managed code: it constructs the Java object,
 * forwards each method and property to Java through JNI, and lets Java call back into managed
 * overrides of its five virtual methods. Each forwarding method fills a stack-allocated
 * JniArgumentValue array in the same order as its JNI signature string, then calls through the
 * shared static _members table with a "name.signature" key. Non-virtual members use nonvirtual
 * invocation, so they always run the Java GLPage body. The virtual ones pair a Register handler
 * name with a cached delegate and an n_ entry point, which is how Java reaches an override. The
 * constructor must have set Handle before any other member is used, because every call passes
 * this.
 */
using System;

using Android.Runtime;
using Android.Graphics;
using Android.OS;
using Com.Lormevik.Pdf;
using Java.Interop;
using Javax.Microedition.Khronos.Opengles;

namespace Com.Lormevik.View {
	/// <summary>
	/// Binds the type to the Java class name; DoNotGenerateAcw=true means no Java wrapper class is
	/// produced for GLPage itself, because the Java class already exists and this type only mirrors
	/// it.
	/// </summary>
	[global::Android.Runtime.RegisterAttribute ("com/lormevik/view/GLPage", DoNotGenerateAcw=true)]
	public class GLPage : global::Java.Lang.Object, global::Com.Lormevik.View.ILayoutViewVPage {


		/// <summary>
		/// Cached callback for Reflow(IFZ); it stays null until the runtime first asks for the
		/// handler.
		/// </summary>
		static Delegate cb_Reflow_IFZ;
		#pragma warning disable 0169
		/// <summary>
		/// The Register attribute on Reflow(int, float, bool) names this method, and the runtime
		/// calls it when it registers native methods for a Java type that overrides Reflow. The
		/// delegate is built on the first call and the same instance is returned after that.
		/// </summary>
		static Delegate GetReflow_IFZHandler ()
		{
			if (cb_Reflow_IFZ == null)
				cb_Reflow_IFZ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPIFZ_L) n_Reflow_IFZ);
			return cb_Reflow_IFZ;
		}

		/// <summary>
		/// Entry point Java invokes: jnienv is the JNI environment, native__this is the Java
		/// object, and p0..p2 follow the (IFZ) signature in order.
		/// </summary>
		static IntPtr n_Reflow_IFZ (IntPtr jnienv, IntPtr native__this, int p0, float p1, bool p2)
		{
			// DoNotTransfer because the reference belongs to the calling JNI frame; the existing
			// managed peer is looked up, and ownership of the reference is not taken.
			global::Com.Lormevik.View.GLPage __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.GLPage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Calling the virtual Reflow lets a managed override run. ToLocalJniHandle hands Java
			// a new local reference to the Bitmap, and a null result reaches Java as a null
			// reference.
			return JNIEnv.ToLocalJniHandle (__this.Reflow (p0, p1, p2));
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached callback for the Reflow overload whose third parameter is an int rather than a
		/// bool.
		/// </summary>
		static Delegate cb_Reflow_IFI;
		#pragma warning disable 0169
		/// <summary>
		/// Same lazy pattern as GetReflow_IFZHandler, for the (IFI) signature that returns a
		/// GLReflowCanvas.
		/// </summary>
		static Delegate GetReflow_IFIHandler ()
		{
			if (cb_Reflow_IFI == null)
				cb_Reflow_IFI = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPIFI_L) n_Reflow_IFI);
			return cb_Reflow_IFI;
		}

		/// <summary>
		/// Java-side entry for Reflow(int, float, int); the third argument arrives as an int, so
		/// overload resolution below selects the GLReflowCanvas version.
		/// </summary>
		static IntPtr n_Reflow_IFI (IntPtr jnienv, IntPtr native__this, int p0, float p1, int p2)
		{
			global::Com.Lormevik.View.GLPage __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.GLPage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The returned GLReflowCanvas goes back to Java as a fresh local reference.
			return JNIEnv.ToLocalJniHandle (__this.Reflow (p0, p1, p2));
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached callback for the parameterless gl_set_dirty.
		/// </summary>
		static Delegate cb_gl_set_dirty;
		#pragma warning disable 0169
		/// <summary>
		/// Returns the delegate that lets Java dispatch gl_set_dirty() to a managed override; it is
		/// created once and then reused.
		/// </summary>
		static Delegate GetGl_set_dirtyHandler ()
		{
			if (cb_gl_set_dirty == null)
				cb_gl_set_dirty = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Gl_set_dirty);
			return cb_gl_set_dirty;
		}

		/// <summary>
		/// Void entry point: there is no return value to convert, so after dispatch nothing goes
		/// back to Java.
		/// </summary>
		static void n_Gl_set_dirty (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lormevik.View.GLPage __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.GLPage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Gl_set_dirty ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached callback for the four-float gl_set_dirty overload.
		/// </summary>
		static Delegate cb_gl_set_dirty_FFFF;
		#pragma warning disable 0169
		/// <summary>
		/// Delegate type _JniMarshal_PPFFFF_V matches two pointers followed by four floats with a
		/// void return, mirroring the (FFFF)V signature.
		/// </summary>
		static Delegate GetGl_set_dirty_FFFFHandler ()
		{
			if (cb_gl_set_dirty_FFFF == null)
				cb_gl_set_dirty_FFFF = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPFFFF_V) n_Gl_set_dirty_FFFF);
			return cb_gl_set_dirty_FFFF;
		}

		/// <summary>
		/// The four floats are passed through unchanged, in the order Java supplied them.
		/// </summary>
		static void n_Gl_set_dirty_FFFF (IntPtr jnienv, IntPtr native__this, float p0, float p1, float p2, float p3)
		{
			global::Com.Lormevik.View.GLPage __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.GLPage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Gl_set_dirty (p0, p1, p2, p3);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached callback for vFinished.
		/// </summary>
		static Delegate cb_vFinished;
		#pragma warning disable 0169
		/// <summary>
		/// Lazily builds the delegate that lets Java reach a managed VFinished override.
		/// </summary>
		static Delegate GetVFinishedHandler ()
		{
			if (cb_vFinished == null)
				cb_vFinished = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_VFinished);
			return cb_vFinished;
		}

		/// <summary>
		/// Returns the bool directly, because a JNI boolean is a primitive and needs no handle
		/// conversion.
		/// </summary>
		static bool n_VFinished (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Lormevik.View.GLPage __this = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.GLPage> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.VFinished ();
		}
#pragma warning restore 0169

		/// <summary>
		/// JNI class reference for com/lormevik/view/GLPage, taken from the shared peer table;
		/// `new` hides the base class's member of the same name.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}
		
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Class Name")]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}
		
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Class Name")]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}
		
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Class Name")]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}
		
		/// <summary>
		/// Used when the runtime wraps a Java object that already exists; transfer says whether
		/// this wrapper takes over javaReference or leaves it with the caller.
		/// </summary>
		protected GLPage (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
		
		/// <summary>
		/// A single table for the class, shared by every instance. It resolves and caches the JNI
		/// method IDs looked up by the "name.signature" strings, so each key must match the Java
		/// declaration exactly or the lookup fails at call time.
		/// </summary>
		static readonly JniPeerMembers _members =  new XAPeerMembers ("com/lormevik/view/GLPage", typeof (global::Com.Lormevik.View.GLPage));

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/constructor[@name='GLPage' and count(parameter)=2 and parameter[1][@type='com.lormevik.pdf.Document'] and parameter[2][@type='int']]"
		[Register (".ctor", "(Lcom/lormevik/pdf/Document;I)V", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		public unsafe GLPage (global::Com.Lormevik.Pdf.Document p0, int p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// When Handle is already set, a Java object was created first and this peer is only
			// being attached to it, so building a second Java instance is skipped.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// Two slots, matching the two parameters in "(Lcom/lormevik/pdf/Document;I)V".
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				// A null Document is passed as a null Java reference; any check for it happens on
				// the Java side.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (p1);
				// Passing GetType() lets a managed subclass create its own Java counterpart; for
				// GLPage itself the Java GLPage class is used.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Lcom/lormevik/pdf/Document;I)V", GetType (), __args);
				// TransferLocalRef: the peer takes the local reference from StartCreateInstance
				// and keeps its own handle, so the local one is not leaked.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				// Runs after SetHandle, so the Java object is already tied to this peer when
				// construction is completed with the same arguments.
				_members.InstanceMethods.FinishCreateInstance ("(Lcom/lormevik/pdf/Document;I)V", this, __args);
			} finally {
				// Keeps the managed Document wrapper reachable until the JNI calls return, so its
				// handle, read earlier, is not finalized while Java is still using it.
				global::System.GC.KeepAlive (p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='CreateInvertMatrix' and count(parameter)=2 and parameter[1][@type='float'] and parameter[2][@type='float']]"
		[Register ("CreateInvertMatrix", "(FF)Lcom/lormevik/pdf/Matrix;", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		public unsafe global::Com.Lormevik.Pdf.Matrix CreateInvertMatrix (float p0, float p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				// Nonvirtual call, so GLPage's own Java body always runs, whatever the runtime
				// type.
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod ("CreateInvertMatrix.(FF)Lcom/lormevik/pdf/Matrix;", this, __args);
				// GetObject takes ownership of the returned local reference and wraps it as a
				// Matrix; a null Java result comes back as null.
				return global::Java.Lang.Object.GetObject<global::Com.Lormevik.Pdf.Matrix> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='GetPDFX' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("GetPDFX", "(I)F", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		protected unsafe float GetPDFX (int p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// Protected and nonvirtual: the int goes in, and the Java float comes back
				// unconverted.
				var __rm = _members.InstanceMethods.InvokeNonvirtualSingleMethod ("GetPDFX.(I)F", this, __args);
				return __rm;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='GetPDFY' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("GetPDFY", "(I)F", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		protected unsafe float GetPDFY (int p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// Same shape as GetPDFX, calling the Java GetPDFY body.
				var __rm = _members.InstanceMethods.InvokeNonvirtualSingleMethod ("GetPDFY.(I)F", this, __args);
				return __rm;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='GetScale' and count(parameter)=0]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		public unsafe float Scale {
			// Maps the Java getter GetScale onto a read-only property; each read makes a JNI call,
			// and nothing is cached on the managed side.
			[Register ("GetScale", "()F", "")]
			get {
				try {
				var __rm = _members.InstanceMethods.InvokeNonvirtualSingleMethod ("GetScale.()F", this, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='GetVX' and count(parameter)=1 and parameter[1][@type='float']]"
		[Register ("GetVX", "(F)I", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		public unsafe int GetVX (float p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// Float in, int out, both as primitives; there are no object arguments, so nothing
				// needs to be kept alive.
				var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method ("GetVX.(F)I", this, __args);
				return __rm;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='GetVY' and count(parameter)=1 and parameter[1][@type='float']]"
		[Register ("GetVY", "(F)I", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		public unsafe int GetVY (float p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// Counterpart of GetVX, for the vertical axis.
				var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method ("GetVY.(F)I", this, __args);
				return __rm;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='GetBottom' and count(parameter)=0]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		protected unsafe int Bottom {
			// Protected read-only wrapper around the Java GetBottom; like Height, Left, Right, Top
			// and Width below, each access makes a fresh call into Java.
			[Register ("GetBottom", "()I", "")]
			get {
				try {
				var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method ("GetBottom.()I", this, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='GetHeight' and count(parameter)=0]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		protected unsafe int Height {
			[Register ("GetHeight", "()I", "")]
			get {
				try {
				// Reads the Java GetHeight result on every access.
				var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method ("GetHeight.()I", this, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='GetLeft' and count(parameter)=0]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		protected unsafe int Left {
			[Register ("GetLeft", "()I", "")]
			get {
				try {
				// Reads the Java GetLeft result on every access.
				var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method ("GetLeft.()I", this, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='GetPageNo' and count(parameter)=0]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		public unsafe int PageNo {
			// Public, unlike the position getters; forwards GetPageNo with no arguments, so null
			// is passed in place of an argument array.
			[Register ("GetPageNo", "()I", "")]
			get {
				try {
				var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method ("GetPageNo.()I", this, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='GetRight' and count(parameter)=0]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		protected unsafe int Right {
			[Register ("GetRight", "()I", "")]
			get {
				try {
				// Reads the Java GetRight result on every access.
				var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method ("GetRight.()I", this, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='GetTop' and count(parameter)=0]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		protected unsafe int Top {
			[Register ("GetTop", "()I", "")]
			get {
				try {
				// Reads the Java GetTop result on every access.
				var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method ("GetTop.()I", this, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='GetWidth' and count(parameter)=0]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		protected unsafe int Width {
			[Register ("GetWidth", "()I", "")]
			get {
				try {
				// Reads the Java GetWidth result on every access.
				var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method ("GetWidth.()I", this, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='Reflow' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='float'] and parameter[3][@type='boolean']]"
		[Register ("Reflow", "(IFZ)Landroid/graphics/Bitmap;", "GetReflow_IFZHandler")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		public virtual unsafe global::Android.Graphics.Bitmap Reflow (int p0, float p1, bool p2)
		{
			// Three slots in (IFZ) order: int, float, boolean.
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue (p2);
				// Virtual invocation, so a Java subclass override, or a managed override reached
				// through GetReflow_IFZHandler, takes part in dispatch.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("Reflow.(IFZ)Landroid/graphics/Bitmap;", this, __args);
				// Wraps the returned Bitmap reference and takes ownership of it; a null result
				// from Java is returned as null.
				return global::Java.Lang.Object.GetObject<global::Android.Graphics.Bitmap> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='Reflow' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='float'] and parameter[3][@type='int']]"
		[Register ("Reflow", "(IFI)Lcom/lormevik/view/GLReflowCanvas;", "GetReflow_IFIHandler")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		public virtual unsafe global::Com.Lormevik.View.GLReflowCanvas Reflow (int p0, float p1, int p2)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue (p2);
				// Differs from the bool overload only in its third argument type and its
				// GLReflowCanvas return, and is told apart by the full signature string.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("Reflow.(IFI)Lcom/lormevik/view/GLReflowCanvas;", this, __args);
				return global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.GLReflowCanvas> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='ToDIBX' and count(parameter)=1 and parameter[1][@type='float']]"
		[Register ("ToDIBX", "(F)F", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		public unsafe float ToDIBX (float p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// Nonvirtual float-to-float call into the Java ToDIBX.
				var __rm = _members.InstanceMethods.InvokeNonvirtualSingleMethod ("ToDIBX.(F)F", this, __args);
				return __rm;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='ToDIBY' and count(parameter)=1 and parameter[1][@type='float']]"
		[Register ("ToDIBY", "(F)F", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		public unsafe float ToDIBY (float p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// Counterpart of ToDIBX, calling the Java ToDIBY.
				var __rm = _members.InstanceMethods.InvokeNonvirtualSingleMethod ("ToDIBY.(F)F", this, __args);
				return __rm;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='ToPDFSize' and count(parameter)=1 and parameter[1][@type='float']]"
		[Register ("ToPDFSize", "(F)F", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		public unsafe float ToPDFSize (float p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// A single float is passed and a single float returned, with no managed-side
				// arithmetic.
				var __rm = _members.InstanceMethods.InvokeNonvirtualSingleMethod ("ToPDFSize.(F)F", this, __args);
				return __rm;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='ToPDFX' and count(parameter)=2 and parameter[1][@type='float'] and parameter[2][@type='float']]"
		[Register ("ToPDFX", "(FF)F", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		public unsafe float ToPDFX (float p0, float p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				// Two floats in (FF) order; the Java method receives them exactly as given.
				var __rm = _members.InstanceMethods.InvokeNonvirtualSingleMethod ("ToPDFX.(FF)F", this, __args);
				return __rm;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='ToPDFY' and count(parameter)=2 and parameter[1][@type='float'] and parameter[2][@type='float']]"
		[Register ("ToPDFY", "(FF)F", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		public unsafe float ToPDFY (float p0, float p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				// Same argument order as ToPDFX, calling the Java ToPDFY.
				var __rm = _members.InstanceMethods.InvokeNonvirtualSingleMethod ("ToPDFY.(FF)F", this, __args);
				return __rm;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='gl_alloc' and count(parameter)=0]"
		[Register ("gl_alloc", "()V", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		protected unsafe void Gl_alloc ()
		{
			try {
				// No parameters, so null is passed as the argument pointer.
				_members.InstanceMethods.InvokeNonvirtualVoidMethod ("gl_alloc.()V", this, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='gl_draw2' and count(parameter)=7 and parameter[1][@type='javax.microedition.khronos.opengles.GL10'] and parameter[2][@type='com.lormevik.view.GLThread'] and parameter[3][@type='int'] and parameter[4][@type='int'] and parameter[5][@type='int'] and parameter[6][@type='int'] and parameter[7][@type='int']]"
		[Register ("gl_draw2", "(Ljavax/microedition/khronos/opengles/GL10;Lcom/lormevik/view/GLThread;IIIII)V", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		public unsafe void Gl_draw2 (global::Javax.Microedition.Khronos.Opengles.IGL10 p0, global::Com.Lormevik.View.GLThread p1, int p2, int p3, int p4, int p5, int p6)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [7];
				// The IGL10 is cast to Java.Lang.Object to read its Handle, so an implementation
				// that is not a Java.Lang.Object throws InvalidCastException here; null becomes a
				// null Java reference.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				// The five ints fill slots 2 to 6 in the order of the IIIII part of the signature.
				__args [2] = new JniArgumentValue (p2);
				__args [3] = new JniArgumentValue (p3);
				__args [4] = new JniArgumentValue (p4);
				__args [5] = new JniArgumentValue (p5);
				__args [6] = new JniArgumentValue (p6);
				_members.InstanceMethods.InvokeNonvirtualVoidMethod ("gl_draw2.(Ljavax/microedition/khronos/opengles/GL10;Lcom/lormevik/view/GLThread;IIIII)V", this, __args);
			} finally {
				// Both reference arguments are kept alive until the JNI call returns, because only
				// their raw handles went into the argument array.
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='gl_draw' and count(parameter)=7 and parameter[1][@type='javax.microedition.khronos.opengles.GL10'] and parameter[2][@type='com.lormevik.view.GLThread'] and parameter[3][@type='int'] and parameter[4][@type='int'] and parameter[5][@type='int'] and parameter[6][@type='int'] and parameter[7][@type='int']]"
		[Register ("gl_draw", "(Ljavax/microedition/khronos/opengles/GL10;Lcom/lormevik/view/GLThread;IIIII)V", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		public unsafe void Gl_draw (global::Javax.Microedition.Khronos.Opengles.IGL10 p0, global::Com.Lormevik.View.GLThread p1, int p2, int p3, int p4, int p5, int p6)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [7];
				// Same seven-argument layout as Gl_draw2; only the Java method name in the key
				// differs.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				__args [2] = new JniArgumentValue (p2);
				__args [3] = new JniArgumentValue (p3);
				__args [4] = new JniArgumentValue (p4);
				__args [5] = new JniArgumentValue (p5);
				__args [6] = new JniArgumentValue (p6);
				_members.InstanceMethods.InvokeNonvirtualVoidMethod ("gl_draw.(Ljavax/microedition/khronos/opengles/GL10;Lcom/lormevik/view/GLThread;IIIII)V", this, __args);
			} finally {
				// Keeps the GL10 and GLThread wrappers reachable until gl_draw returns.
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='gl_draw_curl' and count(parameter)=7 and parameter[1][@type='javax.microedition.khronos.opengles.GL10'] and parameter[2][@type='com.lormevik.view.GLThread'] and parameter[3][@type='int'] and parameter[4][@type='int'] and parameter[5][@type='int'] and parameter[6][@type='int'] and parameter[7][@type='int']]"
		[Register ("gl_draw_curl", "(Ljavax/microedition/khronos/opengles/GL10;Lcom/lormevik/view/GLThread;IIIII)V", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		public unsafe void Gl_draw_curl (global::Javax.Microedition.Khronos.Opengles.IGL10 p0, global::Com.Lormevik.View.GLThread p1, int p2, int p3, int p4, int p5, int p6)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [7];
				// Same cast rules as Gl_draw2: an IGL10 that is not a Java.Lang.Object throws, and
				// a null one is passed as null.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				__args [2] = new JniArgumentValue (p2);
				__args [3] = new JniArgumentValue (p3);
				__args [4] = new JniArgumentValue (p4);
				__args [5] = new JniArgumentValue (p5);
				__args [6] = new JniArgumentValue (p6);
				_members.InstanceMethods.InvokeNonvirtualVoidMethod ("gl_draw_curl.(Ljavax/microedition/khronos/opengles/GL10;Lcom/lormevik/view/GLThread;IIIII)V", this, __args);
			} finally {
				// Keeps both reference arguments alive for the whole gl_draw_curl call.
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='gl_end' and count(parameter)=2 and parameter[1][@type='javax.microedition.khronos.opengles.GL10'] and parameter[2][@type='com.lormevik.view.GLThread']]"
		[Register ("gl_end", "(Ljavax/microedition/khronos/opengles/GL10;Lcom/lormevik/view/GLThread;)V", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		public unsafe void Gl_end (global::Javax.Microedition.Khronos.Opengles.IGL10 p0, global::Com.Lormevik.View.GLThread p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				// Two reference arguments and no primitives; both are passed by handle.
				_members.InstanceMethods.InvokeNonvirtualVoidMethod ("gl_end.(Ljavax/microedition/khronos/opengles/GL10;Lcom/lormevik/view/GLThread;)V", this, __args);
			} finally {
				// Keeps the GL10 and GLThread wrappers alive until gl_end returns.
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='gl_end_zoom' and count(parameter)=2 and parameter[1][@type='javax.microedition.khronos.opengles.GL10'] and parameter[2][@type='com.lormevik.view.GLThread']]"
		[Register ("gl_end_zoom", "(Ljavax/microedition/khronos/opengles/GL10;Lcom/lormevik/view/GLThread;)V", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		public unsafe void Gl_end_zoom (global::Javax.Microedition.Khronos.Opengles.IGL10 p0, global::Com.Lormevik.View.GLThread p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				// Same two-reference layout as Gl_end, calling gl_end_zoom instead.
				_members.InstanceMethods.InvokeNonvirtualVoidMethod ("gl_end_zoom.(Ljavax/microedition/khronos/opengles/GL10;Lcom/lormevik/view/GLThread;)V", this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='gl_layout' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
		[Register ("gl_layout", "(II)V", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		protected unsafe void Gl_layout (int p0, int p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				// Overload with two ints; the "(II)V" key selects it over the three-argument
				// gl_layout.
				_members.InstanceMethods.InvokeNonvirtualVoidMethod ("gl_layout.(II)V", this, __args);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='gl_layout' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='float']]"
		[Register ("gl_layout", "(IIF)V", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		protected unsafe void Gl_layout (int p0, int p1, float p2)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue (p2);
				// The trailing float makes the key "(IIF)V", which selects the other Java
				// gl_layout overload.
				_members.InstanceMethods.InvokeNonvirtualVoidMethod ("gl_layout.(IIF)V", this, __args);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='gl_render' and count(parameter)=2 and parameter[1][@type='javax.microedition.khronos.opengles.GL10'] and parameter[2][@type='com.lormevik.view.GLThread']]"
		[Register ("gl_render", "(Ljavax/microedition/khronos/opengles/GL10;Lcom/lormevik/view/GLThread;)V", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		public unsafe void Gl_render (global::Javax.Microedition.Khronos.Opengles.IGL10 p0, global::Com.Lormevik.View.GLThread p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				// Passes the GL10 and GLThread by handle to the Java gl_render.
				_members.InstanceMethods.InvokeNonvirtualVoidMethod ("gl_render.(Ljavax/microedition/khronos/opengles/GL10;Lcom/lormevik/view/GLThread;)V", this, __args);
			} finally {
				// Keeps both wrappers alive across the gl_render call.
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='gl_set_dirty' and count(parameter)=0]"
		[Register ("gl_set_dirty", "()V", "GetGl_set_dirtyHandler")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		protected virtual unsafe void Gl_set_dirty ()
		{
			try {
				// Virtual invocation, so a Java or managed override of gl_set_dirty() runs instead
				// of the base body.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("gl_set_dirty.()V", this, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='gl_set_dirty' and count(parameter)=4 and parameter[1][@type='float'] and parameter[2][@type='float'] and parameter[3][@type='float'] and parameter[4][@type='float']]"
		[Register ("gl_set_dirty", "(FFFF)V", "GetGl_set_dirty_FFFFHandler")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		protected virtual unsafe void Gl_set_dirty (float p0, float p1, float p2, float p3)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue (p2);
				__args [3] = new JniArgumentValue (p3);
				// The four floats go in (FFFF) order through virtual dispatch, pairing with
				// GetGl_set_dirty_FFFFHandler for managed overrides.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("gl_set_dirty.(FFFF)V", this, __args);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='gl_sync' and count(parameter)=4 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='int'] and parameter[4][@type='int']]"
		[Register ("gl_sync", "(IIII)V", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		public unsafe void Gl_sync (int p0, int p1, int p2, int p3)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue (p2);
				__args [3] = new JniArgumentValue (p3);
				// Four ints in (IIII) order, through a nonvirtual call.
				_members.InstanceMethods.InvokeNonvirtualVoidMethod ("gl_sync.(IIII)V", this, __args);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='gl_zoom_start' and count(parameter)=2 and parameter[1][@type='javax.microedition.khronos.opengles.GL10'] and parameter[2][@type='com.lormevik.view.GLThread']]"
		[Register ("gl_zoom_start", "(Ljavax/microedition/khronos/opengles/GL10;Lcom/lormevik/view/GLThread;)V", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		protected unsafe void Gl_zoom_start (global::Javax.Microedition.Khronos.Opengles.IGL10 p0, global::Com.Lormevik.View.GLThread p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				// Protected; passes the GL10 and GLThread by handle and keeps them alive in the
				// finally block below.
				_members.InstanceMethods.InvokeNonvirtualVoidMethod ("gl_zoom_start.(Ljavax/microedition/khronos/opengles/GL10;Lcom/lormevik/view/GLThread;)V", this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLPage']/method[@name='vFinished' and count(parameter)=0]"
		[Register ("vFinished", "()Z", "GetVFinishedHandler")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conforming Android Name")]
		public virtual unsafe bool VFinished ()
		{
			try {
				// Virtual boolean call, so an override registered through GetVFinishedHandler
				// decides the result.
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("vFinished.()Z", this, null);
				return __rm;
			} finally {
			}
		}

	}
}
