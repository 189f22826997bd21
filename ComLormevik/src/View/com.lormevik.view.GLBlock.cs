/*
 * Exposes the Java class com/lormevik/view/GLBlock to managed code through JNI. Every field
 * access, constructor and method call is looked up by a "name.signature" key in the shared
 * _members table and dispatched through it. Instance members use the nonvirtual invoke, so they
 * run GLBlock's own Java code. DrawQuadColor, DrawQuadFixed and both Create_buf overloads go
 * through StaticMethods instead. Object arguments are passed as their JNI handles, or as a zero
 * handle for null, and each one is held with GC.KeepAlive until its call returns.
 */
using System;
using System.Runtime.CompilerServices;
using Android.Runtime;
using Java.Interop;

namespace Com.Lormevik.View {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLBlock']"
	[global::Android.Runtime.Register ("com/lormevik/view/GLBlock", DoNotGenerateAcw=true)]
	public class GLBlock : global::Java.Lang.Object {
		// Metadata.xml XPath field reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLBlock']/field[@name='m_cell_size']"
		[Register ("m_cell_size")]
		public static  int MCellSize {
			// Reads the Java static int field m_cell_size on each access, with no managed copy
			// kept, so a value written from Java is seen at once.
			get {
				const string __id = "m_cell_size.I";
			var __v = _members.StaticFields.GetInt32Value (__id);
				return __v;
			}
			// Writes straight into the Java static field, so the new value is shared by every
			// GLBlock instance on both the Java and managed sides.
			set {
				const string __id = "m_cell_size.I";
				try {
					_members.StaticFields.SetValue (__id, value);
				} finally {
				}
			}
		}

		/// <summary>
		/// JNI class reference for GLBlock, taken from the peer type that _members resolved from
		/// the class name.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			// Hands the Java.Lang.Object base the same member table that every accessor in this
			// class uses.
			get { return _members; }
		}

		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			// The same JNI class handle that class_ref returns.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			// The managed type recorded in _members, which is typeof(GLBlock) and not the runtime
			// type of a subclass.
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Single member table for the class, built from the JNI class name and the managed type.
		/// Every accessor below looks up its field or method here by key, so the names and
		/// signatures must match the Java class exactly.
		/// </summary>
		static readonly JniPeerMembers _members =  new XAPeerMembers ("com/lormevik/view/GLBlock", typeof (GLBlock));

		/// <summary>
		/// Wraps a Java object that already exists; transfer says whether this wrapper takes over
		/// the given reference or leaves it with the caller.
		/// </summary>
		protected GLBlock (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLBlock']/constructor[@name='GLBlock' and count(parameter)=8 and parameter[1]['com.lormevik.pdf.Document'] and parameter[2]['int'] and parameter[3]['float'] and parameter[4]['int'] and parameter[5]['int'] and parameter[6]['int'] and parameter[7]['int'] and parameter[8]['int']]"
		[Register (".ctor", "(Lcom/lormevik/pdf/Document;IFIIIII)V", "")]
		protected unsafe GLBlock (global::Com.Lormevik.Pdf.Document p0, int p1, float p2, int p3, int p4, int p5, int p6, int p7)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The base was given a zero handle, so a non-zero one here means a Java instance is
			// already bound to this peer, and creating a second one is skipped.
			if (((global::Java.Lang.Object) this).Handle != global::System.IntPtr.Zero)
				return;

			try {
				// The signature (Lcom/lormevik/pdf/Document;IFIIIII)V lists eight arguments: a
				// Document, an int, a float and five ints, which fill the eight slots below in
				// order.
				JniArgumentValue* __args = stackalloc JniArgumentValue [8];
				// A null Document is passed as a zero handle, which JNI reads as Java null.
				__args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue (p2);
				__args [3] = new JniArgumentValue (p3);
				__args [4] = new JniArgumentValue (p4);
				__args [5] = new JniArgumentValue (p5);
				__args [6] = new JniArgumentValue (p6);
				__args [7] = new JniArgumentValue (p7);
				// The runtime type is passed, so the instance is created for the actual class of
				// this object, which may be a subclass.
				var __o = _members.InstanceMethods.StartCreateInstance ("(Lcom/lormevik/pdf/Document;IFIIIII)V", ((object) this).GetType (), __args);
				// The handle is attached before FinishCreateInstance, so this peer is already
				// bound when the Java constructor runs; this object takes over the local
				// reference.
				SetHandle (__o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Lcom/lormevik/pdf/Document;IFIIIII)V", this, __args);
			} finally {
				// Keeps p0 reachable until the JNI call has finished, so its handle stays valid
				// while Java still uses it.
				global::System.GC.KeepAlive (p0);
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLBlock']/constructor[@name='GLBlock' and count(parameter)=2 and parameter[1]['com.lormevik.view.GLBlock'] and parameter[2]['com.lormevik.pdf.Document']]"
		[Register (".ctor", "(Lcom/lormevik/view/GLBlock;Lcom/lormevik/pdf/Document;)V", "")]
		protected unsafe GLBlock (global::Com.Lormevik.View.GLBlock p0, global::Com.Lormevik.Pdf.Document p1)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (((global::Java.Lang.Object) this).Handle != global::System.IntPtr.Zero)
				return;

			try {
				// Takes another GLBlock and a Document; either may be null and is then passed as
				// Java null.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				var __o = _members.InstanceMethods.StartCreateInstance ("(Lcom/lormevik/view/GLBlock;Lcom/lormevik/pdf/Document;)V", ((object) this).GetType (), __args);
				SetHandle (__o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Lcom/lormevik/view/GLBlock;Lcom/lormevik/pdf/Document;)V", this, __args);
			} finally {
				// Both object arguments stay alive for the whole call, even when the call throws.
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath property reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLBlock']/property[@name='MBottom']"
		protected unsafe int Bottom {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLBlock']/method[@name='GetBottom' and count(parameter)=0]"
			[Register ("GetBottom", "()I", "")]
			get {
				try {
					var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method ("GetBottom.()I", this, null);
					return __rm;
				} finally {
				}
			}
		}


		// Metadata.xml XPath property reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLBlock']/property[@name='MPageNo']"
		protected unsafe int PageNo {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLBlock']/method[@name='GetPageNo' and count(parameter)=0]"
			[Register ("GetPageNo", "()I", "")]
			get {
				try {
					// Same pattern as Bottom, returning the Java GetPageNo result unchanged.
					var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method ("GetPageNo.()I", this, null);
					return __rm;
				} finally {
				}
			}
		}


		// Metadata.xml XPath property reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLBlock']/property[@name='MRight']"
		protected unsafe int Right {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLBlock']/method[@name='GetRight' and count(parameter)=0]"
			[Register ("GetRight", "()I", "")]
			get {
				try {
					// Backed by the Java method GetRight, not a field, so each read costs a JNI
					// call.
					var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method ("GetRight.()I", this, null);
					return __rm;
				} finally {
				}
			}
		}


		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLBlock']/method[@name='GetH' and count(parameter)=0]"
		[Register ("GetH", "()I", "")]
		protected unsafe int GetH ()
		{
			try {
				// GetH, GetW, GetX and GetY each make one nonvirtual JNI call and return the Java
				// int as it is.
				var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method ("GetH.()I", this, null);
				return __rm;
			} finally {
			}
		}


		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLBlock']/method[@name='GetW' and count(parameter)=0]"
		[Register ("GetW", "()I", "")]
		protected unsafe int GetW ()
		{
			try {
				// No arguments, so null is passed for the argument pointer.
				var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method ("GetW.()I", this, null);
				return __rm;
			} finally {
			}
		}


		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLBlock']/method[@name='GetX' and count(parameter)=0]"
		[Register ("GetX", "()I", "")]
		protected unsafe int GetX ()
		{
			try {
				// Asks Java on each call; no coordinate is cached here.
				var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method ("GetX.()I", this, null);
				return __rm;
			} finally {
			}
		}


		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLBlock']/method[@name='GetY' and count(parameter)=0]"
		[Register ("GetY", "()I", "")]
		protected unsafe int GetY ()
		{
			try {
				// Same no-argument int call as GetX.
				var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method ("GetY.()I", this, null);
				return __rm;
			} finally {
			}
		}


		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLBlock']/method[@name='bk_destroy' and count(parameter)=0]"
		[Register ("bk_destroy", "()V", "")]
		protected unsafe void Bk_destroy ()
		{
			try {
				// bk_destroy takes nothing and returns nothing (()V), so only this instance is
				// passed.
				_members.InstanceMethods.InvokeNonvirtualVoidMethod ("bk_destroy.()V", this, null);
			} finally {
			}
		}


		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLBlock']/method[@name='bk_render' and count(parameter)=0]"
		[Register ("bk_render", "()V", "")]
		protected unsafe void Bk_render ()
		{
			try {
				// Same ()V call shape as Bk_destroy, made on this instance.
				_members.InstanceMethods.InvokeNonvirtualVoidMethod ("bk_render.()V", this, null);
			} finally {
			}
		}


		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLBlock']/method[@name='create_buf' and count(parameter)=1 and parameter[1][@type='byte[]']]"
		[Register ("create_buf", "([B)Ljava/nio/ByteBuffer;", "")]
		protected static unsafe global::Java.Nio.ByteBuffer Create_buf (byte[] p0)
		{
			// Copies the managed array into a new Java byte array and takes its local reference;
			// Java works on this copy, not on p0 itself.
			IntPtr p0_local = JNIEnv.NewArray (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0_local);
				// A static call, so no instance is needed, only the class resolved through
				// _members.
				var __rm = _members.StaticMethods.InvokeObjectMethod ("create_buf.([B)Ljava/nio/ByteBuffer;", __args);
				// The ByteBuffer wrapper takes over the returned local reference.
				return global::Java.Lang.Object.GetObject<global::Java.Nio.ByteBuffer> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// After the call, the Java array is copied back into p0 so changes made on the
				// Java side reach the caller, and then the local reference is freed; when p0 is
				// null neither step runs.
				if (p0 != null) {
					JNIEnv.CopyArray (p0_local, p0);
					JNIEnv.DeleteLocalRef (p0_local);
				}
				global::System.GC.KeepAlive (p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLBlock']/method[@name='create_buf' and count(parameter)=1 and parameter[1][@type='int[]']]"
		[Register ("create_buf", "([I)Ljava/nio/IntBuffer;", "")]
		protected static unsafe global::Java.Nio.IntBuffer Create_buf (int[] p0)
		{
			// Same steps as the byte[] overload, for int arrays; the signature
			// ([I)Ljava/nio/IntBuffer; picks this Java overload over ([B).
			IntPtr p0_local = JNIEnv.NewArray (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0_local);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("create_buf.([I)Ljava/nio/IntBuffer;", __args);
				// The IntBuffer wrapper takes over the returned local reference.
				return global::Java.Lang.Object.GetObject<global::Java.Nio.IntBuffer> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				if (p0 != null) {
					JNIEnv.CopyArray (p0_local, p0);
					JNIEnv.DeleteLocalRef (p0_local);
				}
				// Keeps the array reachable until the copy-back has finished.
				global::System.GC.KeepAlive (p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLBlock']/method[@name='drawQuadColor' and count(parameter)=13 and parameter[1]['javax.microedition.khronos.opengles.GL10'] and parameter[2]['int'] and parameter[3]['int'] and parameter[4]['int'] and parameter[5]['int'] and parameter[6]['int'] and parameter[7]['int'] and parameter[8]['int'] and parameter[9]['int'] and parameter[10]['int'] and parameter[11]['float'] and parameter[12]['float'] and parameter[13]['float']]"
		[Register ("drawQuadColor", "(Ljavax/microedition/khronos/opengles/GL10;IIIIIIIIIFFF)V", "")]
		public static unsafe void DrawQuadColor (global::Javax.Microedition.Khronos.Opengles.IGL10 p0, int p1, int p2, int p3, int p4, int p5, int p6, int p7, int p8, int p9, float p10, float p11, float p12)
		{
			try {
				// Thirteen slots: the GL10 handle, nine ints and three floats, in the order of
				// (GL10;IIIIIIIIIFFF)V.
				JniArgumentValue* __args = stackalloc JniArgumentValue [13];
				// The GL10 object is cast to Java.Lang.Object to reach its handle, so an
				// implementation that does not derive from it throws InvalidCastException; null
				// becomes Java null.
				__args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue (p2);
				__args [3] = new JniArgumentValue (p3);
				__args [4] = new JniArgumentValue (p4);
				__args [5] = new JniArgumentValue (p5);
				__args [6] = new JniArgumentValue (p6);
				__args [7] = new JniArgumentValue (p7);
				__args [8] = new JniArgumentValue (p8);
				__args [9] = new JniArgumentValue (p9);
				__args [10] = new JniArgumentValue (p10);
				__args [11] = new JniArgumentValue (p11);
				__args [12] = new JniArgumentValue (p12);
				_members.StaticMethods.InvokeVoidMethod ("drawQuadColor.(Ljavax/microedition/khronos/opengles/GL10;IIIIIIIIIFFF)V", __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLBlock']/method[@name='drawQuadFixed' and count(parameter)=17 and parameter[1]['javax.microedition.khronos.opengles.GL10'] and parameter[2]['int'] and parameter[3]['int'] and parameter[4]['int'] and parameter[5]['int'] and parameter[6]['int'] and parameter[7]['int'] and parameter[8]['int'] and parameter[9]['int'] and parameter[10]['int'] and parameter[11]['int'] and parameter[12]['int'] and parameter[13]['int'] and parameter[14]['int'] and parameter[15]['int'] and parameter[16]['int'] and parameter[17]['int']]"
		[Register ("drawQuadFixed", "(Ljavax/microedition/khronos/opengles/GL10;IIIIIIIIIIIIIIII)V", "")]
		public static unsafe void DrawQuadFixed (global::Javax.Microedition.Khronos.Opengles.IGL10 p0, int p1, int p2, int p3, int p4, int p5, int p6, int p7, int p8, int p9, int p10, int p11, int p12, int p13, int p14, int p15, int p16)
		{
			try {
				// Seventeen slots: the GL10 handle followed by sixteen ints. Adding or dropping a
				// parameter means changing both this count and the signature string.
				JniArgumentValue* __args = stackalloc JniArgumentValue [17];
				__args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue (p2);
				__args [3] = new JniArgumentValue (p3);
				__args [4] = new JniArgumentValue (p4);
				__args [5] = new JniArgumentValue (p5);
				__args [6] = new JniArgumentValue (p6);
				__args [7] = new JniArgumentValue (p7);
				__args [8] = new JniArgumentValue (p8);
				__args [9] = new JniArgumentValue (p9);
				__args [10] = new JniArgumentValue (p10);
				__args [11] = new JniArgumentValue (p11);
				__args [12] = new JniArgumentValue (p12);
				__args [13] = new JniArgumentValue (p13);
				__args [14] = new JniArgumentValue (p14);
				__args [15] = new JniArgumentValue (p15);
				__args [16] = new JniArgumentValue (p16);
				_members.StaticMethods.InvokeVoidMethod ("drawQuadFixed.(Ljavax/microedition/khronos/opengles/GL10;IIIIIIIIIIIIIIII)V", __args);
			} finally {
				// Only p0 needs to be held alive; the ints are copied into the slots by value.
				global::System.GC.KeepAlive (p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLBlock']/method[@name='gl_draw' and count(parameter)=6 and parameter[1]['javax.microedition.khronos.opengles.GL10'] and parameter[2]['int'] and parameter[3]['int'] and parameter[4]['int'] and parameter[5]['int'] and parameter[6]['int']]"
		[Register ("gl_draw", "(Ljavax/microedition/khronos/opengles/GL10;IIIII)V", "")]
		protected unsafe void Gl_draw (global::Javax.Microedition.Khronos.Opengles.IGL10 p0, int p1, int p2, int p3, int p4, int p5)
		{
			try {
				// Unlike the static draw helpers, gl_draw runs on this instance and takes the GL10
				// handle plus five ints.
				JniArgumentValue* __args = stackalloc JniArgumentValue [6];
				__args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue (p2);
				__args [3] = new JniArgumentValue (p3);
				__args [4] = new JniArgumentValue (p4);
				__args [5] = new JniArgumentValue (p5);
				// The nonvirtual invoke runs GLBlock's own gl_draw even if a Java subclass
				// overrides it.
				_members.InstanceMethods.InvokeNonvirtualVoidMethod ("gl_draw.(Ljavax/microedition/khronos/opengles/GL10;IIIII)V", this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}


		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLBlock']/method[@name='gl_draw_curl' and count(parameter)=6 and parameter[1]['javax.microedition.khronos.opengles.GL10'] and parameter[2]['int'] and parameter[3]['int'] and parameter[4]['int'] and parameter[5]['int'] and parameter[6]['int']]"
		[Register ("gl_draw_curl", "(Ljavax/microedition/khronos/opengles/GL10;IIIII)V", "")]
		protected unsafe void Gl_draw_curl (global::Javax.Microedition.Khronos.Opengles.IGL10 p0, int p1, int p2, int p3, int p4, int p5)
		{
			try {
				// Same argument layout as Gl_draw, sent to gl_draw_curl.
				JniArgumentValue* __args = stackalloc JniArgumentValue [6];
				__args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue (p2);
				__args [3] = new JniArgumentValue (p3);
				__args [4] = new JniArgumentValue (p4);
				__args [5] = new JniArgumentValue (p5);
				_members.InstanceMethods.InvokeNonvirtualVoidMethod ("gl_draw_curl.(Ljavax/microedition/khronos/opengles/GL10;IIIII)V", this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}


		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLBlock']/method[@name='gl_end' and count(parameter)=1 and parameter[1]['javax.microedition.khronos.opengles.GL10']]"
		[Register ("gl_end", "(Ljavax/microedition/khronos/opengles/GL10;)Z", "")]
		protected unsafe bool Gl_end (global::Javax.Microedition.Khronos.Opengles.IGL10 p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// Z in the signature is the JNI code for boolean; the Java result is returned
				// unchanged.
				var __rm = _members.InstanceMethods.InvokeNonvirtualBooleanMethod ("gl_end.(Ljavax/microedition/khronos/opengles/GL10;)Z", this, __args);
				return __rm;
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}


		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLBlock']/method[@name='gl_make_text' and count(parameter)=0]"
		[Register ("gl_make_text", "()Z", "")]
		protected unsafe bool Gl_make_text ()
		{
			try {
				// No arguments, so the argument pointer is null.
				var __rm = _members.InstanceMethods.InvokeNonvirtualBooleanMethod ("gl_make_text.()Z", this, null);
				return __rm;
			} finally {
			}
		}


		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLBlock']/method[@name='gl_start' and count(parameter)=0]"
		[Register ("gl_start", "()Z", "")]
		protected unsafe bool Gl_start ()
		{
			try {
				// A boolean query with no arguments, in the same ()Z form as Gl_make_text.
				var __rm = _members.InstanceMethods.InvokeNonvirtualBooleanMethod ("gl_start.()Z", this, null);
				return __rm;
			} finally {
			}
		}


		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLBlock']/method[@name='has_render' and count(parameter)=0]"
		[Register ("has_render", "()Z", "")]
		protected unsafe bool Has_render ()
		{
			try {
				// Asks Java on each call; the answer is not stored on the managed side.
				var __rm = _members.InstanceMethods.InvokeNonvirtualBooleanMethod ("has_render.()Z", this, null);
				return __rm;
			} finally {
			}
		}


		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLBlock']/method[@name='isCross' and count(parameter)=4 and parameter[1]['int'] and parameter[2]['int'] and parameter[3]['int'] and parameter[4]['int']]"
		[Register ("isCross", "(IIII)Z", "")]
		protected unsafe bool IsCross (int p0, int p1, int p2, int p3)
		{
			try {
				// Four ints for (IIII)Z, passed in order from p0 to p3.
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue (p2);
				__args [3] = new JniArgumentValue (p3);
				var __rm = _members.InstanceMethods.InvokeNonvirtualBooleanMethod ("isCross.(IIII)Z", this, __args);
				return __rm;
			} finally {
			}
		}


		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='GLBlock']/method[@name='is_rendering' and count(parameter)=0]"
		[Register ("is_rendering", "()Z", "")]
		protected unsafe bool Is_rendering ()
		{
			try {
				// Like the other state queries, this asks Java each time and keeps nothing on the
				// managed side.
				var __rm = _members.InstanceMethods.InvokeNonvirtualBooleanMethod ("is_rendering.()Z", this, null);
				return __rm;
			} finally {
			}
		}
	}
}
