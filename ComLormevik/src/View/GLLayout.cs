/*
 * Binds an abstract Java layout class so managed code can read and write its fields, call its
 * methods and override its callbacks over JNI. It also binds that class's nested listener
 * interface and position object. Outgoing calls pack their arguments into JNI value slots and
 * reach Java through the shared _members table, keyed by "name.descriptor" strings. Incoming Java
 * calls enter through static n_ methods, which wrap the raw handles and dispatch to the managed
 * virtual or abstract member. Local references made for arguments or field writes are freed in
 * finally blocks, and GC.KeepAlive holds argument wrappers until Java has used them. Listener
 * callbacks run Java-to-managed through the implementor's event handlers, or managed-to-Java
 * through the invoker.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace Com.Lormevik.View
{
	/// <java-name>com/lormevik/view/GLLayout</java-name>
	[global::Android.Runtime.Register ("com/lormevik/view/GLLayout", DoNotGenerateAcw=true)]
	public unsafe abstract class GLLayout : global::Java.Lang.Object {
		static Delegate? cb_gl_click_II;
		static Delegate? cb_gl_close_Ljavax_microedition_khronos_opengles_GL10_;
		static Delegate? cb_gl_down_II;
		static Delegate? cb_gl_draw_Ljavax_microedition_khronos_opengles_GL10_;
		static Delegate? cb_gl_fill_color_Ljavax_microedition_khronos_opengles_GL10_IIIIFFF;
		static Delegate? cb_gl_fling_IIFFFF;
		static Delegate? cb_gl_flush_range_Ljavax_microedition_khronos_opengles_GL10_;
		static Delegate? cb_gl_layout_FZ;
		static Delegate? cb_gl_move_II;
		static Delegate? cb_gl_move_end;
		static Delegate? cb_gl_render_Lcom_lormevik_view_GLPage_;
		static Delegate? cb_gl_render_Lcom_lormevik_view_GLPage_arrayF;
		static Delegate? cb_gl_reset_Ljavax_microedition_khronos_opengles_GL10_;
		static Delegate? cb_gl_resize_II;
		static Delegate? cb_gl_surface_create_Ljavax_microedition_khronos_opengles_GL10_;
		static Delegate? cb_gl_surface_destroy_Ljavax_microedition_khronos_opengles_GL10_;
		static Delegate? cb_gl_sync;
		static Delegate? cb_gl_zoom_confirm_Ljavax_microedition_khronos_opengles_GL10_;
		static Delegate? cb_gl_zoom_set_pos_IILcom_lormevik_view_GLLayout_PDFPos_;
		static Delegate? cb_gl_zoom_start_Ljavax_microedition_khronos_opengles_GL10_;
		static Delegate? cb_vCanSave;
		static Delegate? cb_vFind_I;
		static Delegate? cb_vFindDraw_Landroid_graphics_Canvas_;
		static Delegate? cb_vFindEnd;
		static Delegate? cb_vFindGoto;
		static Delegate? cb_vFindStart_Ljava_lang_String_ZZ;
		static Delegate? cb_vGetPage_II;
		static Delegate? cb_vGetPos_II;
		static Delegate? cb_vGotoPage_I;
		static Delegate? cb_vOpen_Lcom_selmeria_Document_Lcom_lormevik_view_GLLayout_GLListener_I;
		static Delegate? cb_vScrolltoPage_I;
		static Delegate? cb_vSetPos_IILcom_lormevik_view_GLLayout_PDFPos_;
		static Delegate? cb_vSetX_I;
		static Delegate? cb_vSetY_I;
		static Delegate? cb_vSupportZoom;

		/// <java-name>m_ctx</java-name>
		[global::Android.Runtime.Register ("m_ctx")]
		protected global::Android.Content.Context? MCtx {
			// Reads the Java field through JNI on every access, with no managed cache, so a value
			// Java wrote a moment ago is seen at once. GetObjectValue returns a fresh local
			// reference. TransferLocalRef hands it to the returned wrapper to free, so repeated
			// reads do not fill the JNI local reference table. A null Java field comes back as a
			// zero handle and yields null.
			get {
				const string __id = "m_ctx.Landroid/content/Context;";

				var __v = _members.InstanceFields.GetObjectValue (__id, this);
				return global::Java.Lang.Object.GetObject<global::Android.Content.Context> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
			// ToLocalJniHandle makes a new local reference for the value, or a zero handle for
			// null, which stores Java null in the field. The finally deletes that reference
			// whether or not SetValue throws. After the write the Java field holds the object
			// itself, so the temporary reference is not needed.
			set {
				const string __id = "m_ctx.Landroid/content/Context;";

				IntPtr native_value = global::Android.Runtime.JNIEnv.ToLocalJniHandle (value);
				try {
					_members.InstanceFields.SetValue (__id, this, new JniObjectReference (native_value));
				} finally {
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <java-name>m_def_text</java-name>
		[global::Android.Runtime.Register ("m_def_text")]
		protected int MDefText {
			// An int field (descriptor I) is returned by value. No JNI reference is created, so
			// unlike the object-typed getters there is nothing to release.
			get {
				const string __id = "m_def_text.I";

				var __v = _members.InstanceFields.GetInt32Value (__id, this);
				return __v;
			}
			set {
				const string __id = "m_def_text.I";

				// The empty finally keeps the shape of the object setters, which do free a
				// reference. A primitive write needs no cleanup.
				try {
					_members.InstanceFields.SetValue (__id, this, value);
				} finally {
				}
			}
		}

		/// <java-name>m_doc</java-name>
		[global::Android.Runtime.Register ("m_doc")]
		protected global::Com.Lormevik.Pdf.Document? MDoc {
			// Same read pattern as MCtx: a fresh local reference is owned by the returned Document
			// wrapper, and a null Java field yields null. The descriptor names the exact Java
			// class, so the field lookup fails if the Java field's type differs from it.
			get {
				const string __id = "m_doc.Lcom/lormevik/pdf/Document;";

				var __v = _members.InstanceFields.GetObjectValue (__id, this);
				return global::Java.Lang.Object.GetObject<global::Com.Lormevik.Pdf.Document> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				const string __id = "m_doc.Lcom/lormevik/pdf/Document;";

				// The value is converted to a local JNI handle only for the duration of the write,
				// then released in the finally.
				IntPtr native_value = global::Android.Runtime.JNIEnv.ToLocalJniHandle (value);
				try {
					_members.InstanceFields.SetValue (__id, this, new JniObjectReference (native_value));
				} finally {
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <java-name>m_finder</java-name>
		[global::Android.Runtime.Register ("m_finder")]
		protected global::Com.Lormevik.View.VFinder? MFinder {
			get {
				const string __id = "m_finder.Lcom/lormevik/view/VFinder;";

				// Returns the Java finder object wrapped as VFinder, or null if the Java field is
				// empty.
				var __v = _members.InstanceFields.GetObjectValue (__id, this);
				return global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.VFinder> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				const string __id = "m_finder.Lcom/lormevik/view/VFinder;";

				IntPtr native_value = global::Android.Runtime.JNIEnv.ToLocalJniHandle (value);
				try {
					_members.InstanceFields.SetValue (__id, this, new JniObjectReference (native_value));
				} finally {
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <java-name>m_layh</java-name>
		[global::Android.Runtime.Register ("m_layh")]
		protected int MLayh {
			get {
				const string __id = "m_layh.I";

				// Read-only snapshot of the Java int field; changing the returned value does not
				// write back, use the setter for that.
				var __v = _members.InstanceFields.GetInt32Value (__id, this);
				return __v;
			}
			set {
				const string __id = "m_layh.I";

				try {
					_members.InstanceFields.SetValue (__id, this, value);
				} finally {
				}
			}
		}

		/// <java-name>m_layw</java-name>
		[global::Android.Runtime.Register ("m_layw")]
		protected int MLayw {
			get {
				const string __id = "m_layw.I";

				// Like MLayh, a direct read of the Java int field with no managed copy.
				var __v = _members.InstanceFields.GetInt32Value (__id, this);
				return __v;
			}
			set {
				const string __id = "m_layw.I";

				try {
					_members.InstanceFields.SetValue (__id, this, value);
				} finally {
				}
			}
		}

		/// <java-name>m_listener</java-name>
		[global::Android.Runtime.Register ("m_listener")]
		protected global::Com.Lormevik.View.GLLayout.IGLListener? MListener {
			// The stored Java listener comes back as IGLListener. If it is a plain Java object
			// rather than a managed implementor, the runtime wraps it with the invoker named in
			// the interface's Register attribute. That invoker checks the type in its constructor.
			get {
				const string __id = "m_listener.Lcom/lormevik/view/GLLayout$GLListener;";

				var __v = _members.InstanceFields.GetObjectValue (__id, this);
				return global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.GLLayout.IGLListener> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				const string __id = "m_listener.Lcom/lormevik/view/GLLayout$GLListener;";

				// A managed IGLListener must also be a Java.Lang.Object with a Java peer, or no
				// handle exists to store in the field.
				IntPtr native_value = global::Android.Runtime.JNIEnv.ToLocalJniHandle (value);
				try {
					_members.InstanceFields.SetValue (__id, this, new JniObjectReference (native_value));
				} finally {
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <java-name>m_max_zoom</java-name>
		[global::Android.Runtime.Register ("m_max_zoom")]
		protected static float MMaxZoom {
			// Static field: StaticFields reads the Java class's field, not an instance's. The
			// value is therefore shared by every GLLayout and subclass instance, and a write
			// through any of them changes it for all. No object reference is involved, so no this
			// argument is passed.
			get {
				const string __id = "m_max_zoom.F";

				var __v = _members.StaticFields.GetSingleValue (__id);
				return __v;
			}
			set {
				const string __id = "m_max_zoom.F";

				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		/// <java-name>m_page_cnt</java-name>
		[global::Android.Runtime.Register ("m_page_cnt")]
		protected int MPageCnt {
			// Int page count kept by the Java object, read fresh on each access.
			get {
				const string __id = "m_page_cnt.I";

				var __v = _members.InstanceFields.GetInt32Value (__id, this);
				return __v;
			}
			set {
				const string __id = "m_page_cnt.I";

				try {
					_members.InstanceFields.SetValue (__id, this, value);
				} finally {
				}
			}
		}

		/// <java-name>m_page_gap</java-name>
		[global::Android.Runtime.Register ("m_page_gap")]
		protected int MPageGap {
			get {
				const string __id = "m_page_gap.I";

				// Reads the Java int field each time; no range check is done on the managed side.
				var __v = _members.InstanceFields.GetInt32Value (__id, this);
				return __v;
			}
			set {
				const string __id = "m_page_gap.I";

				try {
					_members.InstanceFields.SetValue (__id, this, value);
				} finally {
				}
			}
		}

		/// <java-name>m_pageno1</java-name>
		[global::Android.Runtime.Register ("m_pageno1")]
		protected int MPageno1 {
			get {
				const string __id = "m_pageno1.I";

				// Direct read of the Java int field; its meaning is defined by the Java class, not
				// here.
				var __v = _members.InstanceFields.GetInt32Value (__id, this);
				return __v;
			}
			set {
				const string __id = "m_pageno1.I";

				try {
					_members.InstanceFields.SetValue (__id, this, value);
				} finally {
				}
			}
		}

		/// <java-name>m_pageno2</java-name>
		[global::Android.Runtime.Register ("m_pageno2")]
		protected int MPageno2 {
			get {
				const string __id = "m_pageno2.I";

				// Same as MPageno1, for the second int field of the pair.
				var __v = _members.InstanceFields.GetInt32Value (__id, this);
				return __v;
			}
			set {
				const string __id = "m_pageno2.I";

				try {
					_members.InstanceFields.SetValue (__id, this, value);
				} finally {
				}
			}
		}

		/// <java-name>m_pages</java-name>
		[global::Android.Runtime.Register ("m_pages")]
		protected IList<global::Com.Lormevik.View.GLPage>? MPages {
			// The field holds a Java array of GLPage objects; its descriptor starts with '['.
			// FromJniHandle turns the returned local reference into a managed IList and takes over
			// that reference. A null Java array yields null rather than an empty list.
			get {
				const string __id = "m_pages.[Lcom/lormevik/view/GLPage;";

				var __v = _members.InstanceFields.GetObjectValue (__id, this);
				return global::Android.Runtime.JavaArray<global::Com.Lormevik.View.GLPage>.FromJniHandle (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				const string __id = "m_pages.[Lcom/lormevik/view/GLPage;";

				// ToLocalJniHandle produces a Java array handle for the list, which the field then
				// stores. The temporary local reference is deleted afterwards, leaving the field
				// as the holder of the array.
				IntPtr native_value = global::Android.Runtime.JavaArray<global::Com.Lormevik.View.GLPage>.ToLocalJniHandle (value);
				try {
					_members.InstanceFields.SetValue (__id, this, new JniObjectReference (native_value));
				} finally {
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <java-name>m_scale</java-name>
		[global::Android.Runtime.Register ("m_scale")]
		protected float MScale {
			get {
				const string __id = "m_scale.F";

				// A Java float (F) maps to a 32-bit C# float, so values keep single precision in
				// both directions.
				var __v = _members.InstanceFields.GetSingleValue (__id, this);
				return __v;
			}
			set {
				const string __id = "m_scale.F";

				try {
					_members.InstanceFields.SetValue (__id, this, value);
				} finally {
				}
			}
		}

		/// <java-name>m_scale_min</java-name>
		[global::Android.Runtime.Register ("m_scale_min")]
		protected float MScaleMin {
			get {
				const string __id = "m_scale_min.F";

				// Read of the Java float field on each access; no clamping is applied on the
				// managed side.
				var __v = _members.InstanceFields.GetSingleValue (__id, this);
				return __v;
			}
			set {
				const string __id = "m_scale_min.F";

				try {
					_members.InstanceFields.SetValue (__id, this, value);
				} finally {
				}
			}
		}

		/// <java-name>m_scroller</java-name>
		[global::Android.Runtime.Register ("m_scroller")]
		protected global::Android.Widget.Scroller? MScroller {
			get {
				const string __id = "m_scroller.Landroid/widget/Scroller;";

				// Returns the Android Scroller held by the Java object, or null when the field is
				// unset.
				var __v = _members.InstanceFields.GetObjectValue (__id, this);
				return global::Java.Lang.Object.GetObject<global::Android.Widget.Scroller> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				const string __id = "m_scroller.Landroid/widget/Scroller;";

				IntPtr native_value = global::Android.Runtime.JNIEnv.ToLocalJniHandle (value);
				try {
					_members.InstanceFields.SetValue (__id, this, new JniObjectReference (native_value));
				} finally {
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <java-name>m_thread</java-name>
		[global::Android.Runtime.Register ("m_thread")]
		protected global::Com.Lormevik.View.GLThread? MThread {
			get {
				const string __id = "m_thread.Lcom/lormevik/view/GLThread;";

				// Wraps the Java GLThread reference held in the field; a zero handle yields null.
				var __v = _members.InstanceFields.GetObjectValue (__id, this);
				return global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.GLThread> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				const string __id = "m_thread.Lcom/lormevik/view/GLThread;";

				IntPtr native_value = global::Android.Runtime.JNIEnv.ToLocalJniHandle (value);
				try {
					_members.InstanceFields.SetValue (__id, this, new JniObjectReference (native_value));
				} finally {
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <java-name>m_vh</java-name>
		[global::Android.Runtime.Register ("m_vh")]
		protected int MVh {
			get {
				const string __id = "m_vh.I";

				// Plain int read; like the other int fields, no JNI reference needs releasing.
				var __v = _members.InstanceFields.GetInt32Value (__id, this);
				return __v;
			}
			set {
				const string __id = "m_vh.I";

				try {
					_members.InstanceFields.SetValue (__id, this, value);
				} finally {
				}
			}
		}

		/// <java-name>m_vw</java-name>
		[global::Android.Runtime.Register ("m_vw")]
		protected int MVw {
			get {
				const string __id = "m_vw.I";

				// Plain int read of the Java field, with nothing to clean up afterwards.
				var __v = _members.InstanceFields.GetInt32Value (__id, this);
				return __v;
			}
			set {
				const string __id = "m_vw.I";

				try {
					_members.InstanceFields.SetValue (__id, this, value);
				} finally {
				}
			}
		}

		/// <summary>
		/// Handle of the Java class object for GLLayout, resolved through _members. The 'new'
		/// modifier hides the same-named member of the base wrapper type.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Returning this class's table makes the base wrapper resolve members against GLLayout's
		/// Java class instead of java.lang.Object.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Reports the Java class this wrapper binds. The base wrapper uses it together with
		/// ThresholdType when it resolves members for this object.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Managed type bound to the Java class. It is compared with an instance's actual type to
		/// tell a plain wrapper from a managed subclass.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}
		
		/// <summary>
		/// Used when an existing Java object is wrapped: the handle and its ownership come from the
		/// caller, and no Java constructor runs. Subclasses need this form so the runtime can
		/// expose Java-created instances as managed objects.
		/// </summary>
		protected GLLayout (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register (".ctor", "(Landroid/content/Context;)V", "")]
		protected unsafe GLLayout (global::Android.Content.Context? p0)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The base call above creates no Java object, only a wrapper with a zero handle. A
			// non-zero Handle here means the Java side created the object and is activating its
			// managed peer, so building a second Java instance would be wrong.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// One slot for the Context argument. A null context goes as a zero handle, which
				// the Java constructor receives as null.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 is null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// GetType() rather than typeof(GLLayout) is passed so a managed subclass
				// instantiates the Java class bound to that subclass. That lets Java calls reach
				// its overrides. SetHandle must adopt the returned local reference before
				// FinishCreateInstance completes construction against this wrapper's handle.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;)V", GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;)V", this, __args);
			} finally {
				// Only the raw handle of p0 sits in __args. KeepAlive stops the collector from
				// finalizing the Context wrapper, and freeing that handle, before the constructor
				// call has used it.
				global::System.GC.KeepAlive (p0);
			}
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("gl_abort_scroll", "()V", "")]
		public unsafe void Gl_abort_scroll ()
		{
			// Nonvirtual and registered with an empty handler name, so no managed subclass can
			// override it. The call always runs GLLayout's own Java body, even where a Java
			// subclass overrides the method. The null argument pointer matches the ()V signature.
			try {
				_members.InstanceMethods.InvokeNonvirtualVoidMethod ("gl_abort_scroll.()V", this, null);
			} finally {
			}
		}

		/// <summary>
		/// The Register attribute on Gl_click names this method. The runtime calls it when
		/// registering native methods for a managed subclass that overrides Gl_click.
		/// _JniMarshal_PPII_I spells the native shape: env and this pointers, two ints, int result.
		/// JNINativeWrapper.CreateDelegate adds the runtime's exception handling around
		/// n_Gl_click_II.
		/// </summary>
		static Delegate GetGl_click_IIHandler ()
		{
			if (cb_gl_click_II == null)
				cb_gl_click_II = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPII_I) n_Gl_click_II);
			return cb_gl_click_II;
		}

		/// <summary>
		/// Java enters here when gl_click is called on an object with a managed peer. DoNotTransfer
		/// is used because native__this belongs to the JNI call frame and Java frees it when the
		/// method returns. The int result goes back to Java as is.
		/// </summary>
		static int n_Gl_click_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.Gl_click (p0, p1);
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("gl_click", "(II)I", "GetGl_click_IIHandler")]
		public virtual unsafe int Gl_click (int p0, int p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				// Virtual dispatch reaches the most-derived Java implementation for a plain
				// wrapper. When the peer's type is a managed subclass, Java.Interop makes a
				// nonvirtual call instead. A base.Gl_click call from an override therefore runs
				// GLLayout's Java body rather than re-entering the override.
				var __rm = _members.InstanceMethods.InvokeVirtualInt32Method ("gl_click.(II)I", this, __args);
				return __rm;
			} finally {
			}
		}

		/// <summary>
		/// Lazily builds the marshalling delegate for gl_close; _JniMarshal_PPL_V means env, this,
		/// one object reference, no result.
		/// </summary>
		static Delegate GetGl_close_Ljavax_microedition_khronos_opengles_GL10_Handler ()
		{
			if (cb_gl_close_Ljavax_microedition_khronos_opengles_GL10_ == null)
				cb_gl_close_Ljavax_microedition_khronos_opengles_GL10_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Gl_close_Ljavax_microedition_khronos_opengles_GL10_);
			return cb_gl_close_Ljavax_microedition_khronos_opengles_GL10_;
		}

		/// <summary>
		/// The GL10 argument is wrapped with DoNotTransfer for the same frame-ownership reason as
		/// native__this, and is exposed as the IGL10 interface.
		/// </summary>
		static void n_Gl_close_Ljavax_microedition_khronos_opengles_GL10_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::Javax.Microedition.Khronos.Opengles.IGL10> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.Gl_close (p0);
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("gl_close", "(Ljavax/microedition/khronos/opengles/GL10;)V", "GetGl_close_Ljavax_microedition_khronos_opengles_GL10_Handler")]
		public virtual unsafe void Gl_close (global::Javax.Microedition.Khronos.Opengles.IGL10? p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The GL10 wrapper is cast to Java.Lang.Object only to read its Handle. A null
				// argument is passed as a zero handle.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("gl_close.(Ljavax/microedition/khronos/opengles/GL10;)V", this, __args);
			} finally {
				// Keeps the GL10 wrapper reachable until Java has returned, since the call saw
				// only its raw handle.
				global::System.GC.KeepAlive (p0);
			}
		}

		static Delegate GetGl_down_IIHandler ()
		{
			if (cb_gl_down_II == null)
				cb_gl_down_II = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPII_V) n_Gl_down_II);
			return cb_gl_down_II;
		}

		/// <summary>
		/// Java's gl_down(int, int) lands here for managed subclasses; the two ints are passed
		/// through in order.
		/// </summary>
		static void n_Gl_down_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.Gl_down (p0, p1);
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("gl_down", "(II)V", "GetGl_down_IIHandler")]
		public virtual unsafe void Gl_down (int p0, int p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				// Two int slots in the Java parameter order; no reference was created, so the
				// finally has nothing to free.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("gl_down.(II)V", this, __args);
			} finally {
			}
		}

		static Delegate GetGl_draw_Ljavax_microedition_khronos_opengles_GL10_Handler ()
		{
			if (cb_gl_draw_Ljavax_microedition_khronos_opengles_GL10_ == null)
				cb_gl_draw_Ljavax_microedition_khronos_opengles_GL10_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Gl_draw_Ljavax_microedition_khronos_opengles_GL10_);
			return cb_gl_draw_Ljavax_microedition_khronos_opengles_GL10_;
		}

		/// <summary>
		/// Entry from Java for gl_draw; both the object and the GL10 argument are borrowed from the
		/// JNI frame, not owned.
		/// </summary>
		static void n_Gl_draw_Ljavax_microedition_khronos_opengles_GL10_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::Javax.Microedition.Khronos.Opengles.IGL10> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.Gl_draw (p0);
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("gl_draw", "(Ljavax/microedition/khronos/opengles/GL10;)V", "GetGl_draw_Ljavax_microedition_khronos_opengles_GL10_Handler")]
		public virtual unsafe void Gl_draw (global::Javax.Microedition.Khronos.Opengles.IGL10? p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// Dispatches gl_draw(GL10) virtually, with the GL10 handle as its only argument.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("gl_draw.(Ljavax/microedition/khronos/opengles/GL10;)V", this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

		static Delegate GetGl_fill_color_Ljavax_microedition_khronos_opengles_GL10_IIIIFFFHandler ()
		{
			if (cb_gl_fill_color_Ljavax_microedition_khronos_opengles_GL10_IIIIFFF == null)
				cb_gl_fill_color_Ljavax_microedition_khronos_opengles_GL10_IIIIFFF = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLIIIIFFF_V) n_Gl_fill_color_Ljavax_microedition_khronos_opengles_GL10_IIIIFFF);
			return cb_gl_fill_color_Ljavax_microedition_khronos_opengles_GL10_IIIIFFF;
		}

		static void n_Gl_fill_color_Ljavax_microedition_khronos_opengles_GL10_IIIIFFF (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1, int p2, int p3, int p4, float p5, float p6, float p7)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::Javax.Microedition.Khronos.Opengles.IGL10> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.Gl_fill_color (p0, p1, p2, p3, p4, p5, p6, p7);
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("gl_fill_color", "(Ljavax/microedition/khronos/opengles/GL10;IIIIFFF)V", "GetGl_fill_color_Ljavax_microedition_khronos_opengles_GL10_IIIIFFFHandler")]
		public virtual unsafe void Gl_fill_color (global::Javax.Microedition.Khronos.Opengles.IGL10? p0, int p1, int p2, int p3, int p4, float p5, float p6, float p7)
		{
			try {
				// Eight slots in Java parameter order: the GL10 handle, then p1 to p4 as ints,
				// then p5 to p7 as 32-bit floats to match the three Fs in the descriptor. A change
				// to the managed signature must keep this order and the descriptor string in step.
				JniArgumentValue* __args = stackalloc JniArgumentValue [8];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue (p2);
				__args [3] = new JniArgumentValue (p3);
				__args [4] = new JniArgumentValue (p4);
				__args [5] = new JniArgumentValue (p5);
				__args [6] = new JniArgumentValue (p6);
				__args [7] = new JniArgumentValue (p7);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("gl_fill_color.(Ljavax/microedition/khronos/opengles/GL10;IIIIFFF)V", this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

		static Delegate GetGl_fling_IIFFFFHandler ()
		{
			// Builds the delegate for gl_fling, whose native shape returns a boolean (the trailing
			// _Z).
			if (cb_gl_fling_IIFFFF == null)
				cb_gl_fling_IIFFFF = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPIIFFFF_Z) n_Gl_fling_IIFFFF);
			return cb_gl_fling_IIFFFF;
		}

		/// <summary>
		/// Java's gl_fling(int, int, float, float, float, float) arrives here; the override's bool
		/// result becomes the Java boolean return value.
		/// </summary>
		static bool n_Gl_fling_IIFFFF (IntPtr jnienv, IntPtr native__this, int p0, int p1, float p2, float p3, float p4, float p5)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.Gl_fling (p0, p1, p2, p3, p4, p5);
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("gl_fling", "(IIFFFF)Z", "GetGl_fling_IIFFFFHandler")]
		public virtual unsafe bool Gl_fling (int p0, int p1, float p2, float p3, float p4, float p5)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [6];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue (p2);
				__args [3] = new JniArgumentValue (p3);
				__args [4] = new JniArgumentValue (p4);
				__args [5] = new JniArgumentValue (p5);
				// Six argument slots: two ints followed by four floats. The Java boolean result
				// (Z) is read back as a C# bool.
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("gl_fling.(IIFFFF)Z", this, __args);
				return __rm;
			} finally {
			}
		}

		static Delegate GetGl_flush_range_Ljavax_microedition_khronos_opengles_GL10_Handler ()
		{
			// Handler for a method that is protected on the managed side; Java can still call it,
			// and the runtime still routes those calls to an override.
			if (cb_gl_flush_range_Ljavax_microedition_khronos_opengles_GL10_ == null)
				cb_gl_flush_range_Ljavax_microedition_khronos_opengles_GL10_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Gl_flush_range_Ljavax_microedition_khronos_opengles_GL10_);
			return cb_gl_flush_range_Ljavax_microedition_khronos_opengles_GL10_;
		}

		static void n_Gl_flush_range_Ljavax_microedition_khronos_opengles_GL10_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			// Forwards Java's gl_flush_range to the protected override, wrapping the GL10 handle
			// without taking ownership.
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::Javax.Microedition.Khronos.Opengles.IGL10> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.Gl_flush_range (p0);
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("gl_flush_range", "(Ljavax/microedition/khronos/opengles/GL10;)V", "GetGl_flush_range_Ljavax_microedition_khronos_opengles_GL10_Handler")]
		protected virtual unsafe void Gl_flush_range (global::Javax.Microedition.Khronos.Opengles.IGL10? p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("gl_flush_range.(Ljavax/microedition/khronos/opengles/GL10;)V", this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("gl_is_scroll_finished", "()Z", "")]
		public unsafe bool Gl_is_scroll_finished ()
		{
			try {
				// Nonvirtual query with no handler, so managed code cannot override it. The
				// boolean comes straight from GLLayout's Java method.
				var __rm = _members.InstanceMethods.InvokeNonvirtualBooleanMethod ("gl_is_scroll_finished.()Z", this, null);
				return __rm;
			} finally {
			}
		}

		static Delegate GetGl_layout_FZHandler ()
		{
			// Handler for an abstract member; every concrete managed subclass must supply
			// Gl_layout, and Java calls reach it through this delegate.
			if (cb_gl_layout_FZ == null)
				cb_gl_layout_FZ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPFZ_V) n_Gl_layout_FZ);
			return cb_gl_layout_FZ;
		}

		/// <summary>
		/// The float and boolean arrive from Java's gl_layout(float, boolean) and go unchanged to
		/// the subclass's implementation.
		/// </summary>
		static void n_Gl_layout_FZ (IntPtr jnienv, IntPtr native__this, float p0, bool p1)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.Gl_layout (p0, p1);
		}

		/// <summary>
		/// No managed body exists, so managed code cannot reach a Java gl_layout through this
		/// member; a subclass supplies it. Java calls on such subclasses are routed here by
		/// GetGl_layout_FZHandler.
		/// </summary>
		[global::Android.Runtime.Register ("gl_layout", "(FZ)V", "GetGl_layout_FZHandler")]
		public abstract void Gl_layout (float p0, bool p1);

		static Delegate GetGl_move_IIHandler ()
		{
			if (cb_gl_move_II == null)
				cb_gl_move_II = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPII_V) n_Gl_move_II);
			return cb_gl_move_II;
		}

		/// <summary>
		/// Java entry for gl_move(int, int), forwarding both ints to the managed virtual.
		/// </summary>
		static void n_Gl_move_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.Gl_move (p0, p1);
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("gl_move", "(II)V", "GetGl_move_IIHandler")]
		public virtual unsafe void Gl_move (int p0, int p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				// Two int arguments, virtual dispatch as described for Gl_click, so a base call
				// from an override reaches GLLayout's Java body.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("gl_move.(II)V", this, __args);
			} finally {
			}
		}

		static Delegate GetGl_move_endHandler ()
		{
			if (cb_gl_move_end == null)
				cb_gl_move_end = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Gl_move_end);
			return cb_gl_move_end;
		}

		/// <summary>
		/// Java entry for gl_move_end; _JniMarshal_PP_V carries only env and this.
		/// </summary>
		static void n_Gl_move_end (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.Gl_move_end ();
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("gl_move_end", "()V", "GetGl_move_endHandler")]
		public virtual unsafe void Gl_move_end ()
		{
			try {
				// No arguments, so a null pointer is passed in place of an argument array.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("gl_move_end.()V", this, null);
			} finally {
			}
		}

		static Delegate GetGl_render_Lcom_lormevik_view_GLPage_Handler ()
		{
			// Delegate for the single-argument gl_render(GLPage) overload. The array overload has
			// its own cache field and handler.
			if (cb_gl_render_Lcom_lormevik_view_GLPage_ == null)
				cb_gl_render_Lcom_lormevik_view_GLPage_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Gl_render_Lcom_lormevik_view_GLPage_);
			return cb_gl_render_Lcom_lormevik_view_GLPage_;
		}

		static void n_Gl_render_Lcom_lormevik_view_GLPage_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The GLPage handle is borrowed from the JNI frame and wrapped without taking
			// ownership.
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.GLPage> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.Gl_render (p0);
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("gl_render", "(Lcom/lormevik/view/GLPage;)V", "GetGl_render_Lcom_lormevik_view_GLPage_Handler")]
		public virtual unsafe void Gl_render (global::Com.Lormevik.View.GLPage? p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null page is passed as a zero handle; Java receives null and its behaviour
				// decides the outcome.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("gl_render.(Lcom/lormevik/view/GLPage;)V", this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

		static Delegate GetGl_render_Lcom_lormevik_view_GLPage_arrayFHandler ()
		{
			// Delegate for gl_render(GLPage, float[]); _JniMarshal_PPLL_V means two object
			// references, the page and the array.
			if (cb_gl_render_Lcom_lormevik_view_GLPage_arrayF == null)
				cb_gl_render_Lcom_lormevik_view_GLPage_arrayF = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_Gl_render_Lcom_lormevik_view_GLPage_arrayF);
			return cb_gl_render_Lcom_lormevik_view_GLPage_arrayF;
		}

		static void n_Gl_render_Lcom_lormevik_view_GLPage_arrayF (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.GLPage> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// GetArray fills a managed float[] separate from the Java array, or gives null for a
			// null Java array. The copy back to native_p1 after the override exists for that
			// reason. It makes in-place writes visible to the Java caller: an override that sets
			// p1[0] = 2.5f leaves the Java array's element 0 at 2.5.
			var p1 = (float[]?) JNIEnv.GetArray (native_p1, JniHandleOwnership.DoNotTransfer, typeof (float));
			__this.Gl_render (p0, p1);
			if (p1 != null)
				JNIEnv.CopyArray (p1, native_p1);
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("gl_render", "(Lcom/lormevik/view/GLPage;[F)V", "GetGl_render_Lcom_lormevik_view_GLPage_arrayFHandler")]
		public virtual unsafe void Gl_render (global::Com.Lormevik.View.GLPage? p0, float[]? p1)
		{
			// NewArray creates a Java float[] holding p1's contents, or a zero handle when p1 is
			// null. That handle, not the managed array, is what Java reads and writes during the
			// call.
			var native_p1 = JNIEnv.NewArray (p1);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (native_p1);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("gl_render.(Lcom/lormevik/view/GLPage;[F)V", this, __args);
			} finally {
				// Copies the Java array back into p1 so the caller sees Java's writes. For
				// example, p1 = {0, 0} with Java storing 1 at index 1 leaves p1 as {0, 1}. When p1
				// is null no Java array was made, so there is nothing to copy or delete.
				if (p1 != null) {
					JNIEnv.CopyArray (native_p1, p1);
					JNIEnv.DeleteLocalRef (native_p1);
				}
				// The page and array wrappers stay reachable until the finally, after the Java
				// call has finished with them.
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p1);
			}
		}

		static Delegate GetGl_reset_Ljavax_microedition_khronos_opengles_GL10_Handler ()
		{
			// Delegate for gl_reset, another single GL10 argument callback.
			if (cb_gl_reset_Ljavax_microedition_khronos_opengles_GL10_ == null)
				cb_gl_reset_Ljavax_microedition_khronos_opengles_GL10_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Gl_reset_Ljavax_microedition_khronos_opengles_GL10_);
			return cb_gl_reset_Ljavax_microedition_khronos_opengles_GL10_;
		}

		static void n_Gl_reset_Ljavax_microedition_khronos_opengles_GL10_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			// Wraps both handles without owning them and forwards to the Gl_reset override.
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::Javax.Microedition.Khronos.Opengles.IGL10> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.Gl_reset (p0);
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("gl_reset", "(Ljavax/microedition/khronos/opengles/GL10;)V", "GetGl_reset_Ljavax_microedition_khronos_opengles_GL10_Handler")]
		public virtual unsafe void Gl_reset (global::Javax.Microedition.Khronos.Opengles.IGL10? p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// Sends the GL10 handle, zero for null, through virtual dispatch.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("gl_reset.(Ljavax/microedition/khronos/opengles/GL10;)V", this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

		static Delegate GetGl_resize_IIHandler ()
		{
			// Delegate for gl_resize, two ints and no result.
			if (cb_gl_resize_II == null)
				cb_gl_resize_II = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPII_V) n_Gl_resize_II);
			return cb_gl_resize_II;
		}

		static void n_Gl_resize_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Java's gl_resize(int, int) forwarded unchanged to the managed override.
			__this.Gl_resize (p0, p1);
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("gl_resize", "(II)V", "GetGl_resize_IIHandler")]
		public virtual unsafe void Gl_resize (int p0, int p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				// Two int slots in Java parameter order for gl_resize.
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("gl_resize.(II)V", this, __args);
			} finally {
			}
		}

		static Delegate GetGl_surface_create_Ljavax_microedition_khronos_opengles_GL10_Handler ()
		{
			// Delegate for gl_surface_create; the same one-object shape as the other GL10
			// callbacks.
			if (cb_gl_surface_create_Ljavax_microedition_khronos_opengles_GL10_ == null)
				cb_gl_surface_create_Ljavax_microedition_khronos_opengles_GL10_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Gl_surface_create_Ljavax_microedition_khronos_opengles_GL10_);
			return cb_gl_surface_create_Ljavax_microedition_khronos_opengles_GL10_;
		}

		static void n_Gl_surface_create_Ljavax_microedition_khronos_opengles_GL10_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Borrowed GL10 handle, wrapped as IGL10 for the override.
			var p0 = global::Java.Lang.Object.GetObject<global::Javax.Microedition.Khronos.Opengles.IGL10> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.Gl_surface_create (p0);
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("gl_surface_create", "(Ljavax/microedition/khronos/opengles/GL10;)V", "GetGl_surface_create_Ljavax_microedition_khronos_opengles_GL10_Handler")]
		public virtual unsafe void Gl_surface_create (global::Javax.Microedition.Khronos.Opengles.IGL10? p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// Passes the GL10 handle through; the wrapper is kept alive by the finally below.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("gl_surface_create.(Ljavax/microedition/khronos/opengles/GL10;)V", this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

		static Delegate GetGl_surface_destroy_Ljavax_microedition_khronos_opengles_GL10_Handler ()
		{
			// Delegate for gl_surface_destroy, cached after its first creation.
			if (cb_gl_surface_destroy_Ljavax_microedition_khronos_opengles_GL10_ == null)
				cb_gl_surface_destroy_Ljavax_microedition_khronos_opengles_GL10_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Gl_surface_destroy_Ljavax_microedition_khronos_opengles_GL10_);
			return cb_gl_surface_destroy_Ljavax_microedition_khronos_opengles_GL10_;
		}

		static void n_Gl_surface_destroy_Ljavax_microedition_khronos_opengles_GL10_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Java's gl_surface_destroy(GL10) is forwarded with a borrowed GL10 wrapper.
			var p0 = global::Java.Lang.Object.GetObject<global::Javax.Microedition.Khronos.Opengles.IGL10> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.Gl_surface_destroy (p0);
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("gl_surface_destroy", "(Ljavax/microedition/khronos/opengles/GL10;)V", "GetGl_surface_destroy_Ljavax_microedition_khronos_opengles_GL10_Handler")]
		public virtual unsafe void Gl_surface_destroy (global::Javax.Microedition.Khronos.Opengles.IGL10? p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// Virtual call with the GL10 handle, zero if the argument is null.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("gl_surface_destroy.(Ljavax/microedition/khronos/opengles/GL10;)V", this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

		static Delegate GetGl_syncHandler ()
		{
			// Delegate for gl_sync, which takes no arguments beyond env and this.
			if (cb_gl_sync == null)
				cb_gl_sync = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Gl_sync);
			return cb_gl_sync;
		}

		static void n_Gl_sync (IntPtr jnienv, IntPtr native__this)
		{
			// Forwards Java's gl_sync to the managed override.
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.Gl_sync ();
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("gl_sync", "()V", "GetGl_syncHandler")]
		public virtual unsafe void Gl_sync ()
		{
			try {
				// No argument array is needed for the ()V signature.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("gl_sync.()V", this, null);
			} finally {
			}
		}

		static Delegate GetGl_zoom_confirm_Ljavax_microedition_khronos_opengles_GL10_Handler ()
		{
			// Delegate for gl_zoom_confirm, one GL10 argument.
			if (cb_gl_zoom_confirm_Ljavax_microedition_khronos_opengles_GL10_ == null)
				cb_gl_zoom_confirm_Ljavax_microedition_khronos_opengles_GL10_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Gl_zoom_confirm_Ljavax_microedition_khronos_opengles_GL10_);
			return cb_gl_zoom_confirm_Ljavax_microedition_khronos_opengles_GL10_;
		}

		static void n_Gl_zoom_confirm_Ljavax_microedition_khronos_opengles_GL10_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Borrowed GL10 wrapper passed to the Gl_zoom_confirm override.
			var p0 = global::Java.Lang.Object.GetObject<global::Javax.Microedition.Khronos.Opengles.IGL10> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.Gl_zoom_confirm (p0);
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("gl_zoom_confirm", "(Ljavax/microedition/khronos/opengles/GL10;)V", "GetGl_zoom_confirm_Ljavax_microedition_khronos_opengles_GL10_Handler")]
		public virtual unsafe void Gl_zoom_confirm (global::Javax.Microedition.Khronos.Opengles.IGL10? p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// Passes the GL10 handle to gl_zoom_confirm through virtual dispatch.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("gl_zoom_confirm.(Ljavax/microedition/khronos/opengles/GL10;)V", this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("gl_zoom_set", "(F)V", "")]
		public unsafe void Gl_zoom_set (float p0)
		{
			// Nonvirtual with no handler: managed code cannot override Gl_zoom_set, and the call
			// runs GLLayout's Java body with the single float.
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				_members.InstanceMethods.InvokeNonvirtualVoidMethod ("gl_zoom_set.(F)V", this, __args);
			} finally {
			}
		}

		static Delegate GetGl_zoom_set_pos_IILcom_lormevik_view_GLLayout_PDFPos_Handler ()
		{
			// Delegate for gl_zoom_set_pos, whose shape is two ints then one object (the
			// position).
			if (cb_gl_zoom_set_pos_IILcom_lormevik_view_GLLayout_PDFPos_ == null)
				cb_gl_zoom_set_pos_IILcom_lormevik_view_GLLayout_PDFPos_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPIIL_V) n_Gl_zoom_set_pos_IILcom_lormevik_view_GLLayout_PDFPos_);
			return cb_gl_zoom_set_pos_IILcom_lormevik_view_GLLayout_PDFPos_;
		}

		static void n_Gl_zoom_set_pos_IILcom_lormevik_view_GLLayout_PDFPos_ (IntPtr jnienv, IntPtr native__this, int p0, int p1, IntPtr native_p2)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The PDFPos handle is wrapped without taking ownership; the override receives it
			// after the two ints.
			var p2 = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.GLLayout.PDFPos> (native_p2, JniHandleOwnership.DoNotTransfer)!;
			__this.Gl_zoom_set_pos (p0, p1, p2);
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("gl_zoom_set_pos", "(IILcom/lormevik/view/GLLayout$PDFPos;)V", "GetGl_zoom_set_pos_IILcom_lormevik_view_GLLayout_PDFPos_Handler")]
		public virtual unsafe void Gl_zoom_set_pos (int p0, int p1, global::Com.Lormevik.View.GLLayout.PDFPos? p2)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				// The position object goes third, as in the descriptor; null is sent as a zero
				// handle.
				__args [2] = new JniArgumentValue ((p2 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p2).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("gl_zoom_set_pos.(IILcom/lormevik/view/GLLayout$PDFPos;)V", this, __args);
			} finally {
				// Only p2 is a wrapper needing KeepAlive; the ints are copied into the slots by
				// value.
				global::System.GC.KeepAlive (p2);
			}
		}

		static Delegate GetGl_zoom_start_Ljavax_microedition_khronos_opengles_GL10_Handler ()
		{
			// Delegate for gl_zoom_start, one GL10 argument.
			if (cb_gl_zoom_start_Ljavax_microedition_khronos_opengles_GL10_ == null)
				cb_gl_zoom_start_Ljavax_microedition_khronos_opengles_GL10_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Gl_zoom_start_Ljavax_microedition_khronos_opengles_GL10_);
			return cb_gl_zoom_start_Ljavax_microedition_khronos_opengles_GL10_;
		}

		static void n_Gl_zoom_start_Ljavax_microedition_khronos_opengles_GL10_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Borrowed GL10 wrapper forwarded to the Gl_zoom_start override.
			var p0 = global::Java.Lang.Object.GetObject<global::Javax.Microedition.Khronos.Opengles.IGL10> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.Gl_zoom_start (p0);
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("gl_zoom_start", "(Ljavax/microedition/khronos/opengles/GL10;)V", "GetGl_zoom_start_Ljavax_microedition_khronos_opengles_GL10_Handler")]
		public virtual unsafe void Gl_zoom_start (global::Javax.Microedition.Khronos.Opengles.IGL10? p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// Passes the GL10 handle to gl_zoom_start through virtual dispatch.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("gl_zoom_start.(Ljavax/microedition/khronos/opengles/GL10;)V", this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

		static Delegate GetVCanSaveHandler ()
		{
			// Delegate for vCanSave; _JniMarshal_PP_Z takes env and this and returns a boolean.
			if (cb_vCanSave == null)
				cb_vCanSave = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_VCanSave);
			return cb_vCanSave;
		}

		static bool n_VCanSave (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The override's bool result is returned to Java as its boolean.
			return __this.VCanSave ();
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("vCanSave", "()Z", "GetVCanSaveHandler")]
		public virtual unsafe bool VCanSave ()
		{
			try {
				// No arguments; the Java boolean result is returned as is.
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("vCanSave.()Z", this, null);
				return __rm;
			} finally {
			}
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("vClear", "(Ljavax/microedition/khronos/opengles/GL10;I)V", "")]
		public unsafe void VClear (global::Javax.Microedition.Khronos.Opengles.IGL10? p0, int p1)
		{
			// Nonvirtual with no handler, so VClear cannot be overridden from managed code. It
			// takes a GL10 handle and an int.
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (p1);
				_members.InstanceMethods.InvokeNonvirtualVoidMethod ("vClear.(Ljavax/microedition/khronos/opengles/GL10;I)V", this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

		static Delegate GetVFind_IHandler ()
		{
			// Delegate for vFind, one int in and one int out.
			if (cb_vFind_I == null)
				cb_vFind_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_I) n_VFind_I);
			return cb_vFind_I;
		}

		static int n_VFind_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Java's vFind(int) result is whatever the managed override returns.
			return __this.VFind (p0);
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("vFind", "(I)I", "GetVFind_IHandler")]
		public virtual unsafe int VFind (int p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// One int argument; the int result comes back through InvokeVirtualInt32Method.
				var __rm = _members.InstanceMethods.InvokeVirtualInt32Method ("vFind.(I)I", this, __args);
				return __rm;
			} finally {
			}
		}

		static Delegate GetVFindDraw_Landroid_graphics_Canvas_Handler ()
		{
			// Delegate for vFindDraw, one object argument (a Canvas).
			if (cb_vFindDraw_Landroid_graphics_Canvas_ == null)
				cb_vFindDraw_Landroid_graphics_Canvas_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_VFindDraw_Landroid_graphics_Canvas_);
			return cb_vFindDraw_Landroid_graphics_Canvas_;
		}

		static void n_VFindDraw_Landroid_graphics_Canvas_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The Android Canvas handle is borrowed from the JNI frame and wrapped for the
			// override.
			var p0 = global::Java.Lang.Object.GetObject<global::Android.Graphics.Canvas> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.VFindDraw (p0);
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("vFindDraw", "(Landroid/graphics/Canvas;)V", "GetVFindDraw_Landroid_graphics_Canvas_Handler")]
		public virtual unsafe void VFindDraw (global::Android.Graphics.Canvas? p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// Passes the Canvas handle, zero for null, to vFindDraw.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("vFindDraw.(Landroid/graphics/Canvas;)V", this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

		static Delegate GetVFindEndHandler ()
		{
			// Delegate for vFindEnd, no arguments and no result.
			if (cb_vFindEnd == null)
				cb_vFindEnd = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_VFindEnd);
			return cb_vFindEnd;
		}

		static void n_VFindEnd (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Forwards Java's vFindEnd to the managed override.
			__this.VFindEnd ();
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("vFindEnd", "()V", "GetVFindEndHandler")]
		public virtual unsafe void VFindEnd ()
		{
			try {
				_members.InstanceMethods.InvokeVirtualVoidMethod ("vFindEnd.()V", this, null);
			} finally {
			}
		}

		static Delegate GetVFindGotoHandler ()
		{
			// Delegate for vFindGoto, which is protected on the managed side but still
			// overridable.
			if (cb_vFindGoto == null)
				cb_vFindGoto = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_VFindGoto);
			return cb_vFindGoto;
		}

		static void n_VFindGoto (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Java entry for vFindGoto on managed subclasses.
			__this.VFindGoto ();
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("vFindGoto", "()V", "GetVFindGotoHandler")]
		protected virtual unsafe void VFindGoto ()
		{
			try {
				_members.InstanceMethods.InvokeVirtualVoidMethod ("vFindGoto.()V", this, null);
			} finally {
			}
		}

		static Delegate GetVFindStart_Ljava_lang_String_ZZHandler ()
		{
			// Delegate for vFindStart; _JniMarshal_PPLZZ_V is one object (the string) and two
			// booleans.
			if (cb_vFindStart_Ljava_lang_String_ZZ == null)
				cb_vFindStart_Ljava_lang_String_ZZ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLZZ_V) n_VFindStart_Ljava_lang_String_ZZ);
			return cb_vFindStart_Ljava_lang_String_ZZ;
		}

		static void n_VFindStart_Ljava_lang_String_ZZ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, bool p1, bool p2)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// GetString turns the borrowed Java string into a managed string. A null Java string
			// gives null despite the ! suppression.
			var p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.VFindStart (p0, p1, p2);
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("vFindStart", "(Ljava/lang/String;ZZ)V", "GetVFindStart_Ljava_lang_String_ZZHandler")]
		public virtual unsafe void VFindStart (string? p0, bool p1, bool p2)
		{
			// NewString creates a Java string local reference, or a zero handle for null. Managed
			// strings have no Java peer, so the reference is made here and deleted in the finally
			// instead of being kept alive.
			var native_p0 = JNIEnv.NewString (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (native_p0);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue (p2);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("vFindStart.(Ljava/lang/String;ZZ)V", this, __args);
			} finally {
				// Freed even if the call throws, so repeated searches do not leak local
				// references.
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("vGetPage", "(I)Lcom/lormevik/view/GLPage;", "")]
		public unsafe global::Com.Lormevik.View.GLPage? VGetPage (int p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// Nonvirtual lookup by int returning a GLPage. This overload differs from the
				// abstract VGetPage(int, int), which returns an int.
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod ("vGetPage.(I)Lcom/lormevik/view/GLPage;", this, __args);
				// TransferLocalRef: the returned page wrapper owns the result's local reference. A
				// null Java result yields null.
				return global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.GLPage> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		static Delegate GetVGetPage_IIHandler ()
		{
			// Delegate for the abstract two-int VGetPage overload, two ints in and one int out.
			if (cb_vGetPage_II == null)
				cb_vGetPage_II = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPII_I) n_VGetPage_II);
			return cb_vGetPage_II;
		}

		static int n_VGetPage_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Java's vGetPage(int, int) reaches the subclass's implementation here, and its int
			// result is returned to Java.
			return __this.VGetPage (p0, p1);
		}

		/// <summary>
		/// Abstract: every concrete managed subclass must implement this overload, and Java calls
		/// to it on such objects arrive through n_VGetPage_II.
		/// </summary>
		[global::Android.Runtime.Register ("vGetPage", "(II)I", "GetVGetPage_IIHandler")]
		public abstract int VGetPage (int p0, int p1);

		static Delegate GetVGetPos_IIHandler ()
		{
			// Delegate for vGetPos, whose native shape returns an object reference (the trailing
			// _L).
			if (cb_vGetPos_II == null)
				cb_vGetPos_II = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPII_L) n_VGetPos_II);
			return cb_vGetPos_II;
		}

		static IntPtr n_VGetPos_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// ToLocalJniHandle gives Java a new local reference to the returned PDFPos, which Java
			// takes as the return value. A null result becomes a zero handle, seen in Java as
			// null.
			return JNIEnv.ToLocalJniHandle (__this.VGetPos (p0, p1));
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("vGetPos", "(II)Lcom/lormevik/view/GLLayout$PDFPos;", "GetVGetPos_IIHandler")]
		public virtual unsafe global::Com.Lormevik.View.GLLayout.PDFPos? VGetPos (int p0, int p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("vGetPos.(II)Lcom/lormevik/view/GLLayout$PDFPos;", this, __args);
				// The PDFPos result's local reference is handed to the new wrapper; a null Java
				// result yields null.
				return global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.GLLayout.PDFPos> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("vGetX", "()I", "")]
		public unsafe int VGetX ()
		{
			try {
				// Nonvirtual int read through GLLayout's Java method; no managed override exists
				// for it.
				var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method ("vGetX.()I", this, null);
				return __rm;
			} finally {
			}
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("vGetY", "()I", "")]
		public unsafe int VGetY ()
		{
			try {
				// Nonvirtual counterpart of VGetX for the other axis.
				var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method ("vGetY.()I", this, null);
				return __rm;
			} finally {
			}
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("vGetZoom", "()F", "")]
		public unsafe float VGetZoom ()
		{
			try {
				// Nonvirtual float read; the value comes from GLLayout's Java method as a 32-bit
				// float.
				var __rm = _members.InstanceMethods.InvokeNonvirtualSingleMethod ("vGetZoom.()F", this, null);
				return __rm;
			} finally {
			}
		}

		static Delegate GetVGotoPage_IHandler ()
		{
			// Delegate for vGotoPage, one int argument.
			if (cb_vGotoPage_I == null)
				cb_vGotoPage_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_VGotoPage_I);
			return cb_vGotoPage_I;
		}

		static void n_VGotoPage_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Java's vGotoPage(int) forwarded to the managed override.
			__this.VGotoPage (p0);
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("vGotoPage", "(I)V", "GetVGotoPage_IHandler")]
		public virtual unsafe void VGotoPage (int p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// Single int argument, dispatched virtually.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("vGotoPage.(I)V", this, __args);
			} finally {
			}
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("vHasFind", "()Z", "")]
		public unsafe bool VHasFind ()
		{
			try {
				// Nonvirtual boolean query with no overridable handler.
				var __rm = _members.InstanceMethods.InvokeNonvirtualBooleanMethod ("vHasFind.()Z", this, null);
				return __rm;
			} finally {
			}
		}

		static Delegate GetVOpen_Lcom_selmeria_Document_Lcom_lormevik_view_GLLayout_GLListener_IHandler ()
		{
			// Delegate for vOpen, whose shape is two object references and an int.
			if (cb_vOpen_Lcom_selmeria_Document_Lcom_lormevik_view_GLLayout_GLListener_I == null)
				cb_vOpen_Lcom_selmeria_Document_Lcom_lormevik_view_GLLayout_GLListener_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLI_V) n_VOpen_Lcom_selmeria_Document_Lcom_lormevik_view_GLLayout_GLListener_I);
			return cb_vOpen_Lcom_selmeria_Document_Lcom_lormevik_view_GLLayout_GLListener_I;
		}

		static void n_VOpen_Lcom_selmeria_Document_Lcom_lormevik_view_GLLayout_GLListener_I (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, int p2)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Both the Document and the listener handles are borrowed from the JNI frame. The
			// listener may come back as an invoker if it has no managed peer.
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Lormevik.Pdf.Document> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			var p1 = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.GLLayout.IGLListener> (native_p1, JniHandleOwnership.DoNotTransfer)!;
			__this.VOpen (p0, p1, p2);
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("vOpen", "(Lcom/lormevik/pdf/Document;Lcom/lormevik/view/GLLayout$GLListener;I)V", "GetVOpen_Lcom_selmeria_Document_Lcom_lormevik_view_GLLayout_GLListener_IHandler")]
		public virtual unsafe void VOpen (global::Com.Lormevik.Pdf.Document? p0, global::Com.Lormevik.View.GLLayout.IGLListener? p1, int p2)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				// The document and listener go as handles, zero for null, followed by the int.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				__args [2] = new JniArgumentValue (p2);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("vOpen.(Lcom/lormevik/pdf/Document;Lcom/lormevik/view/GLLayout$GLListener;I)V", this, __args);
			} finally {
				// Both wrappers stay reachable until Java returns, since only their raw handles
				// were passed.
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p1);
			}
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("vRenderFinished", "()Z", "")]
		public unsafe bool VRenderFinished ()
		{
			try {
				// Nonvirtual boolean query; it reports whatever GLLayout's Java method returns.
				var __rm = _members.InstanceMethods.InvokeNonvirtualBooleanMethod ("vRenderFinished.()Z", this, null);
				return __rm;
			} finally {
			}
		}

		static Delegate GetVScrolltoPage_IHandler ()
		{
			// Delegate for vScrolltoPage, one int argument.
			if (cb_vScrolltoPage_I == null)
				cb_vScrolltoPage_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_VScrolltoPage_I);
			return cb_vScrolltoPage_I;
		}

		static void n_VScrolltoPage_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Java's vScrolltoPage(int) forwarded to the managed override.
			__this.VScrolltoPage (p0);
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("vScrolltoPage", "(I)V", "GetVScrolltoPage_IHandler")]
		public virtual unsafe void VScrolltoPage (int p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// Single int argument passed through virtual dispatch.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("vScrolltoPage.(I)V", this, __args);
			} finally {
			}
		}

		static Delegate GetVSetPos_IILcom_lormevik_view_GLLayout_PDFPos_Handler ()
		{
			// Delegate for vSetPos, two ints then a PDFPos, the same shape as gl_zoom_set_pos.
			if (cb_vSetPos_IILcom_lormevik_view_GLLayout_PDFPos_ == null)
				cb_vSetPos_IILcom_lormevik_view_GLLayout_PDFPos_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPIIL_V) n_VSetPos_IILcom_lormevik_view_GLLayout_PDFPos_);
			return cb_vSetPos_IILcom_lormevik_view_GLLayout_PDFPos_;
		}

		static void n_VSetPos_IILcom_lormevik_view_GLLayout_PDFPos_ (IntPtr jnienv, IntPtr native__this, int p0, int p1, IntPtr native_p2)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The PDFPos handle is wrapped without taking ownership and passed third, as in the
			// Java signature.
			var p2 = global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.GLLayout.PDFPos> (native_p2, JniHandleOwnership.DoNotTransfer)!;
			__this.VSetPos (p0, p1, p2);
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("vSetPos", "(IILcom/lormevik/view/GLLayout$PDFPos;)V", "GetVSetPos_IILcom_lormevik_view_GLLayout_PDFPos_Handler")]
		public virtual unsafe void VSetPos (int p0, int p1, global::Com.Lormevik.View.GLLayout.PDFPos? p2)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				// The position object is the third slot; null is sent as a zero handle.
				__args [2] = new JniArgumentValue ((p2 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p2).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("vSetPos.(IILcom/lormevik/view/GLLayout$PDFPos;)V", this, __args);
			} finally {
				global::System.GC.KeepAlive (p2);
			}
		}

		static Delegate GetVSetX_IHandler ()
		{
			// Delegate for vSetX, one int and no result.
			if (cb_vSetX_I == null)
				cb_vSetX_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_VSetX_I);
			return cb_vSetX_I;
		}

		static void n_VSetX_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Java's vSetX(int) forwarded to the managed override.
			__this.VSetX (p0);
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("vSetX", "(I)V", "GetVSetX_IHandler")]
		public virtual unsafe void VSetX (int p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// Single int argument passed through virtual dispatch.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("vSetX.(I)V", this, __args);
			} finally {
			}
		}

		static Delegate GetVSetY_IHandler ()
		{
			// Delegate for vSetY, matching vSetX's shape.
			if (cb_vSetY_I == null)
				cb_vSetY_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_VSetY_I);
			return cb_vSetY_I;
		}

		static void n_VSetY_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Java's vSetY(int) forwarded to the managed override.
			__this.VSetY (p0);
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("vSetY", "(I)V", "GetVSetY_IHandler")]
		public virtual unsafe void VSetY (int p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// Single int argument passed through virtual dispatch.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("vSetY.(I)V", this, __args);
			} finally {
			}
		}

		static Delegate GetVSupportZoomHandler ()
		{
			// Delegate for vSupportZoom, env and this in, boolean out.
			if (cb_vSupportZoom == null)
				cb_vSupportZoom = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_VSupportZoom);
			return cb_vSupportZoom;
		}

		static bool n_VSupportZoom (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The override's bool is returned to Java as the vSupportZoom result.
			return __this.VSupportZoom ();
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register ("vSupportZoom", "()Z", "GetVSupportZoomHandler")]
		public virtual unsafe bool VSupportZoom ()
		{
			try {
				// No arguments; the boolean result comes from the most-derived Java
				// implementation.
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("vSupportZoom.()Z", this, null);
				return __rm;
			} finally {
			}
		}

		/// <summary>
		/// Every GLLayout field access, method call and constructor call above resolves through
		/// this one table, keyed by the Java class name. It caches field and method IDs so repeated
		/// calls avoid fresh lookups.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/lormevik/view/GLLayout", typeof (GLLayout));

		/// <java-name>com/lormevik/view/GLLayout$GLListener</java-name>
		[global::Android.Runtime.Register ("com/lormevik/view/GLLayout$GLListener", "", "Com.Lormevik.View.GLLayout/IGLListenerInvoker")]
		public interface IGLListener : IJavaObject {

			/// <java-name>OnBlockRendered</java-name>
			[global::Android.Runtime.Register ("OnBlockRendered", "(I)V", "GetOnBlockRendered_IHandler:Com.Lormevik.View.GLLayout/IGLListenerInvoker, SelmeRia-Xamarin")]
			void OnBlockRendered (int p0);

			/// <java-name>OnFound</java-name>
			[global::Android.Runtime.Register ("OnFound", "(Z)V", "GetOnFound_ZHandler:Com.Lormevik.View.GLLayout/IGLListenerInvoker, SelmeRia-Xamarin")]
			void OnFound (bool p0);

			/// <java-name>OnRedraw</java-name>
			[global::Android.Runtime.Register ("OnRedraw", "()V", "GetOnRedrawHandler:Com.Lormevik.View.GLLayout/IGLListenerInvoker, SelmeRia-Xamarin")]
			void OnRedraw ();
		}

		/// <summary>
		/// Managed view of a Java object that implements GLListener but has no managed peer. Its
		/// methods call the object's Java methods directly through cached method IDs. No Java class
		/// is produced for it; it only wraps existing objects.
		/// </summary>
		[global::Android.Runtime.Register ("com/lormevik/view/GLLayout$GLListener", DoNotGenerateAcw=true)]
		internal class IGLListenerInvoker : global::Java.Lang.Object, IGLListener {

			/// <summary>
			/// Table for the GLListener interface itself, used here only to find the interface's
			/// Java class for Validate.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/lormevik/view/GLLayout$GLListener", typeof (IGLListenerInvoker));

			/// <summary>
			/// Global reference to the wrapped object's actual Java class, not the interface. It is
			/// made in the constructor, method IDs are looked up against it, and it is released in
			/// Dispose.
			/// </summary>
			IntPtr class_ref;

			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
			static IntPtr java_class_ref {
				// Class handle of the GLListener interface; Validate tests instances against it.
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			protected override global::System.IntPtr ThresholdClass {
				// Returns the instance's own class rather than the interface class, so lookups
				// resolve against the real implementation.
				get { return class_ref; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Hides the base static helper so callers receive an IGLListener; a zero handle yields
			/// null.
			/// </summary>
			public static new global::Com.Lormevik.View.GLLayout.IGLListener? GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.GLLayout.IGLListener> (handle, transfer);
			}

			static IntPtr Validate (IntPtr handle)
			{
				// Runs inside the base constructor call, before the object is wrapped. A handle
				// whose Java object does not implement GLListener throws InvalidCastException
				// naming its actual Java class, so the error appears at wrap time rather than at
				// the first callback.
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "com.lormevik.view.GLLayout.GLListener"));
				return handle;
			}

			protected override void Dispose (bool disposing)
			{
				// Deletes the global class reference first and zeroes it, so a second Dispose does
				// not delete it twice. The base then releases the object's own handle.
				if (class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (class_ref);
				class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
			public IGLListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				// GetObjectClass returns a local reference valid only in the current JNI frame.
				// NewGlobalRef makes one that outlives it, and the local one is deleted at once.
				IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
				class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

			/// <summary>
			/// Cache for the delegate that lets Java call OnBlockRendered on a managed class
			/// implementing IGLListener.
			/// </summary>
			static Delegate? cb_OnBlockRendered_I;
#pragma warning disable 0169
			/// <summary>
			/// Found by name through the interface's Register string, not called directly, which is
			/// why the unused-member warning is disabled around it.
			/// </summary>
			static Delegate GetOnBlockRendered_IHandler ()
			{
				if (cb_OnBlockRendered_I == null)
					cb_OnBlockRendered_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_OnBlockRendered_I);
				return cb_OnBlockRendered_I;
			}

			/// <summary>
			/// Java's OnBlockRendered(int) on a managed implementation arrives here. The target is
			/// wrapped as IGLListener and the int is passed on.
			/// </summary>
			static void n_OnBlockRendered_I (IntPtr jnienv, IntPtr native__this, int p0)
			{
				var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout.IGLListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				__this.OnBlockRendered (p0);
			}
#pragma warning restore 0169

			/// <summary>
			/// Method ID cache, filled on the first call. A method ID stays valid while its class
			/// is loaded, so each invoker looks it up once.
			/// </summary>
			IntPtr id_OnBlockRendered_I;
			public unsafe void OnBlockRendered (int p0)
			{
				if (id_OnBlockRendered_I == IntPtr.Zero)
					id_OnBlockRendered_I = JNIEnv.GetMethodID (class_ref, "OnBlockRendered", "(I)V");
				// One JValue slot for the int. CallVoidMethod dispatches virtually to the Java
				// object's own implementation.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_OnBlockRendered_I, __args);
			}

			/// <summary>
			/// Cache for the OnFound delegate used by managed implementations of IGLListener.
			/// </summary>
			static Delegate? cb_OnFound_Z;
#pragma warning disable 0169
			static Delegate GetOnFound_ZHandler ()
			{
				if (cb_OnFound_Z == null)
					cb_OnFound_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_OnFound_Z);
				return cb_OnFound_Z;
			}

			/// <summary>
			/// Java's OnFound(boolean) on a managed implementation is forwarded with the boolean
			/// unchanged.
			/// </summary>
			static void n_OnFound_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout.IGLListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				__this.OnFound (p0);
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-invoker cache of the OnFound method ID, looked up against the object's actual
			/// class.
			/// </summary>
			IntPtr id_OnFound_Z;
			public unsafe void OnFound (bool p0)
			{
				if (id_OnFound_Z == IntPtr.Zero)
					id_OnFound_Z = JNIEnv.GetMethodID (class_ref, "OnFound", "(Z)V");
				// The bool is stored in a JValue as a Java boolean for the (Z)V signature.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_OnFound_Z, __args);
			}

			/// <summary>
			/// Cache for the OnRedraw delegate, which has no arguments beyond env and this.
			/// </summary>
			static Delegate? cb_OnRedraw;
#pragma warning disable 0169
			static Delegate GetOnRedrawHandler ()
			{
				if (cb_OnRedraw == null)
					cb_OnRedraw = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnRedraw);
				return cb_OnRedraw;
			}

			/// <summary>
			/// Java's OnRedraw on a managed implementation is forwarded to the interface method.
			/// </summary>
			static void n_OnRedraw (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<Com.Lormevik.View.GLLayout.IGLListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				__this.OnRedraw ();
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-invoker cache of the OnRedraw method ID.
			/// </summary>
			IntPtr id_OnRedraw;
			public void OnRedraw ()
			{
				if (id_OnRedraw == IntPtr.Zero)
					id_OnRedraw = JNIEnv.GetMethodID (class_ref, "OnRedraw", "()V");
				// No argument array is needed for ()V, so this overload of CallVoidMethod takes
				// only the handle and method ID.
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_OnRedraw);
			}

		}

		/// <summary>
		/// A Java class under the mono/ prefix that implements GLListener and forwards each
		/// callback to this managed object, which raises the matching handler. Because it is a real
		/// Java object, it can be stored in the Java listener field.
		/// </summary>
		[global::Android.Runtime.Register ("mono/com/lormevik/view/GLLayout_GLListenerImplementor")]
		internal sealed class IGLListenerImplementor : global::Java.Lang.Object, IGLListener {

			/// <summary>
			/// Passed as the sender argument of every handler invocation.
			/// </summary>
			object sender;

			/// <summary>
			/// StartCreateInstance creates the Java object with its no-argument constructor and
			/// gives its local reference to the base. FinishCreateInstance then completes
			/// construction against this peer's handle, and only afterwards is sender stored.
			/// </summary>
			public IGLListenerImplementor (object sender) : base (
				global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/lormevik/view/GLLayout_GLListenerImplementor", "()V"),
				JniHandleOwnership.TransferLocalRef)
			{
				global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
				this.sender = sender;
			}

			/// <summary>
			/// Public delegate fields rather than events, so callers combine or clear handlers on
			/// them directly. A null field means the callback is ignored.
			/// </summary>
			public global::System.EventHandler<GLLayout.BlockRenderedEventArgs>? OnBlockRenderedHandler;

			public global::System.EventHandler<GLLayout.FoundEventArgs>? OnFoundHandler;

			public global::System.EventHandler? OnRedrawHandler;

			public void OnBlockRendered (int p0)
			{
				// Copying the field to a local first means another thread clearing it between the
				// null test and the call cannot cause a NullReferenceException.
				global::System.EventHandler<GLLayout.BlockRenderedEventArgs>? __h = OnBlockRenderedHandler;
				if (__h != null)
					__h (sender, new GLLayout.BlockRenderedEventArgs (p0));
			}

			public void OnFound (bool p0)
			{
				// Each callback builds a fresh FoundEventArgs holding the boolean that Java
				// passed.
				global::System.EventHandler<GLLayout.FoundEventArgs>? __h = OnFoundHandler;
				if (__h != null)
					__h (sender, new GLLayout.FoundEventArgs (p0));
			}

			public void OnRedraw ()
			{
				// OnRedraw carries no data, so plain EventArgs are passed with the stored sender.
				global::System.EventHandler? __h = OnRedrawHandler;
				if (__h != null)
					__h (sender, new global::System.EventArgs ());
			}

			internal static bool __IsEmpty (IGLListenerImplementor value)
			{
				// True only when all three handler fields are null, that is, when no event has a
				// subscriber.
				return value.OnBlockRenderedHandler == null && value.OnFoundHandler == null && value.OnRedrawHandler == null;
			}
		}

		/// <summary>
		/// Carries the single int from a Java OnBlockRendered callback to event subscribers.
		/// </summary>
		public class BlockRenderedEventArgs : global::System.EventArgs {

			public BlockRenderedEventArgs (int p0)
			{
				// Set once here; there is no setter, so handlers cannot alter what others see.
				this.p0 = p0;
			}

			/// <summary>
			/// Backing value for P0, exactly the int Java passed.
			/// </summary>
			int p0;
			public int P0 {
				get { return p0; }
			}
		}

		/// <summary>
		/// Carries the single boolean from a Java OnFound callback to event subscribers.
		/// </summary>
		public class FoundEventArgs : global::System.EventArgs {

			public FoundEventArgs (bool p0)
			{
				this.p0 = p0;
			}

			/// <summary>
			/// Backing value for P0, exactly the boolean Java passed.
			/// </summary>
			bool p0;
			public bool P0 {
				get { return p0; }
			}
		}

	/// <java-name>com/lormevik/view/GLLayout$PDFPos</java-name>
	[global::Android.Runtime.Register ("com/lormevik/view/GLLayout$PDFPos", DoNotGenerateAcw=true)]
	public class PDFPos : global::Java.Lang.Object {

		/// <java-name>pageno</java-name>
		[global::Android.Runtime.Register ("pageno")]
		public int Pageno {
			// pageno is an int field (I) of the Java PDFPos object. The Java field is the only
			// storage, with no managed copy, so reads see Java's latest value.
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniFieldAccessors.GetInt32Value(ref Java.Interop.JniObjectReference, Java.Interop.JniObjectReference)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. It might reference a type or member that was removed.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
			get {
				const string __id = "pageno.I";

			var __v = _members.InstanceFields.GetInt32Value (__id, this);
				return __v;
			}
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniFieldAccessors.GetInt32Value(ref Java.Interop.JniObjectReference, Java.Interop.JniObjectReference)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. It might reference a type or member that was removed.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
			set {
				// Writes go straight to the Java field; no range check is done here.
				const string __id = "pageno.I";

				try {
					_members.InstanceFields.SetValue (__id, this, value);
				} finally {
				}
			}
		}

		/// <java-name>x</java-name>
		[global::Android.Runtime.Register ("x")]
		public float X {
			// x is a Java float (F) field read directly each time; the managed property holds no
			// copy.
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniFieldAccessors.GetSingleValue(ref Java.Interop.JniObjectReference, Java.Interop.JniObjectReference)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. It might reference a type or member that was removed.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
			get {
				const string __id = "x.F";

			var __v = _members.InstanceFields.GetSingleValue (__id, this);
				return __v;
			}
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniFieldAccessors.GetSingleValue(ref Java.Interop.JniObjectReference, Java.Interop.JniObjectReference)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. It might reference a type or member that was removed.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
			set {
				// Writes the 32-bit float into the Java field.
				const string __id = "x.F";

				try {
					_members.InstanceFields.SetValue (__id, this, value);
				} finally {
				}
			}
		}

		/// <java-name>y</java-name>
		[global::Android.Runtime.Register ("y")]
		public float Y {
			// y mirrors x: a Java float field read and written directly.
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniFieldAccessors.GetSingleValue(ref Java.Interop.JniObjectReference, Java.Interop.JniObjectReference)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. It might reference a type or member that was removed.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
			get {
				const string __id = "y.F";

			var __v = _members.InstanceFields.GetSingleValue (__id, this);
				return __v;
			}
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniFieldAccessors.GetSingleValue(ref Java.Interop.JniObjectReference, Java.Interop.JniObjectReference)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. It might reference a type or member that was removed.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
			set {
				// Writes the 32-bit float into the Java y field.
				const string __id = "y.F";

				try {
					_members.InstanceFields.SetValue (__id, this, value);
				} finally {
				}
			}
		}

		/// <summary>
		/// Handle of the Java PDFPos class, resolved through this type's own member table.
		/// </summary>
		internal static new IntPtr class_ref {
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			// Points base helpers at PDFPos's own table rather than GLLayout's.
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			// Reports the Java PDFPos class bound by this wrapper.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			// Managed type compared with an instance's actual type when choosing dispatch.
			get { return _members.ManagedPeerType; }
		}
		
		/// <summary>
		/// Wraps an existing Java PDFPos, such as one returned by VGetPos, without running a Java
		/// constructor.
		/// </summary>
		protected PDFPos (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'Java.Interop.JniPeerMembers.JniPeerTypeManager.RegisterNativeMembers(Java.Interop.JniType, Type, String)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code. None of the native members on '[TypeName].class' are preserved in the trimmed application.", Justification = "We expect users to annotate native members with the Preserve attribute.")]
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe PDFPos ()
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Unlike GLLayout, PDFPos is concrete, so managed code can create one, for example to
			// pass to VSetPos or Gl_zoom_set_pos. A non-zero Handle means Java is activating an
			// existing object, and no second instance should be made.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// GetType() makes a managed subclass instantiate its own bound Java class. With no
				// constructor arguments, the argument pointer is null.
				var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

		/// <summary>
		/// Member table for PDFPos; the pageno, x and y accessors and the constructor resolve
		/// through it by Java name.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/lormevik/view/GLLayout$PDFPos", typeof (PDFPos));
	}
	}
}
