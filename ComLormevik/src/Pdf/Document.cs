#pragma warning disable 1591

using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Lormevik.Pdf {

	/// <summary>
	/// A PDF document of the renderer. A new instance is empty: one of the Open methods loads a file, a
	/// byte array or a stream, and Close releases it. The Open methods return 0 on success and a
	/// negative code otherwise: -1 a missing or wrong password, -2 an unknown encryption, -3 a damaged
	/// or unknown format, -10 a file that cannot be read.
	/// </summary>
	[global::Android.Runtime.Register ("com/lormevik/pdf/Document", DoNotGenerateAcw=true)]
	public class Document : global::Java.Lang.Object {
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/lormevik/pdf/Document", typeof (Document));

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

		protected Document (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Document']/constructor[@name='Document' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe Document () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			try {
				var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Document']/method[@name='IsOpened' and count(parameter)=0]"
		public unsafe bool IsOpened {
			[Register ("IsOpened", "()Z", "")]
			get {
				try {
					var __rm = _members.InstanceMethods.InvokeNonvirtualBooleanMethod ("IsOpened.()Z", this, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Document']/method[@name='GetPageCount' and count(parameter)=0]"
		public unsafe int PageCount {
			[Register ("GetPageCount", "()I", "")]
			get {
				try {
					var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method ("GetPageCount.()I", this, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Document']/method[@name='CanSave' and count(parameter)=0]"
		[Register ("CanSave", "()Z", "")]
		public unsafe bool CanSave ()
		{
			try {
				var __rm = _members.InstanceMethods.InvokeNonvirtualBooleanMethod ("CanSave.()Z", this, null);
				return __rm;
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Document']/method[@name='Close' and count(parameter)=0]"
		[Register ("Close", "()V", "")]
		public unsafe void Close ()
		{
			try {
				// Closing releases the pages the document handed out; their wrappers must not be
				// used afterwards.
				_members.InstanceMethods.InvokeNonvirtualVoidMethod ("Close.()V", this, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Document']/method[@name='GetPage' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("GetPage", "(I)Lcom/lormevik/pdf/Page;", "")]
		public unsafe global::Com.Lormevik.Pdf.Page GetPage (int p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod ("GetPage.(I)Lcom/lormevik/pdf/Page;", this, __args);
				return global::Java.Lang.Object.GetObject<global::Com.Lormevik.Pdf.Page> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Document']/method[@name='Open' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("Open", "(Ljava/lang/String;Ljava/lang/String;)I", "")]
		public unsafe int Open (string p0, string p1)
		{
			IntPtr native_p0 = JNIEnv.NewString (p0);
			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				// p0 is the file path and p1 the password, which may be null.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_p0);
				__args [1] = new JniArgumentValue (native_p1);
				var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method ("Open.(Ljava/lang/String;Ljava/lang/String;)I", this, __args);
				return __rm;
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
				JNIEnv.DeleteLocalRef (native_p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Document']/method[@name='OpenMem' and count(parameter)=2 and parameter[1][@type='byte[]'] and parameter[2][@type='java.lang.String']]"
		[Register ("OpenMem", "([BLjava/lang/String;)I", "")]
		public unsafe int OpenMem (byte[] p0, string p1)
		{
			IntPtr native_p0 = JNIEnv.NewArray (p0);
			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				// The whole file is passed as one array, so the copy made for Java costs as much
				// memory again.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_p0);
				__args [1] = new JniArgumentValue (native_p1);
				var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method ("OpenMem.([BLjava/lang/String;)I", this, __args);
				return __rm;
			} finally {
				if (p0 != null) {
					JNIEnv.CopyArray (native_p0, p0);
					JNIEnv.DeleteLocalRef (native_p0);
				}
				JNIEnv.DeleteLocalRef (native_p1);
				global::System.GC.KeepAlive (p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Document']/method[@name='OpenStream' and count(parameter)=2 and parameter[1][@type='com.lormevik.util.PDFHttpStream'] and parameter[2][@type='java.lang.String']]"
		[Register ("OpenStream", "(Lcom/lormevik/util/PDFHttpStream;Ljava/lang/String;)I", "")]
		public unsafe int OpenStream (global::Com.Lormevik.Util.PDFHttpStream p0, string p1)
		{
			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				// The stream must stay open while the document is open, since pages are read from
				// it on demand.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (native_p1);
				var __rm = _members.InstanceMethods.InvokeNonvirtualInt32Method ("OpenStream.(Lcom/lormevik/util/PDFHttpStream;Ljava/lang/String;)I", this, __args);
				return __rm;
			} finally {
				JNIEnv.DeleteLocalRef (native_p1);
				global::System.GC.KeepAlive (p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.pdf']/class[@name='Document']/method[@name='Save' and count(parameter)=0]"
		[Register ("Save", "()Z", "")]
		public unsafe bool Save ()
		{
			try {
				var __rm = _members.InstanceMethods.InvokeNonvirtualBooleanMethod ("Save.()Z", this, null);
				return __rm;
			} finally {
			}
		}
	}
}
