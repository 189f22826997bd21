/*
 * Wraps the Java class com/lormevik/view/PDFViewDual, a PDFView subclass, and routes each call
 * through the static _members JNI table. Construction works as in the curl view: either create and
 * bind a new Java object or adopt one that exists. VSetLayoutPara marshals two bool arrays and two
 * flags to the Java method vSetLayoutPara. It then copies the arrays back, so any change made on
 * the Java side shows up in the caller's arrays.
 */
#pragma warning disable 1591

using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Lormevik.View {

	/// <summary>
	/// Shows two pages side by side, as in an open book.
	/// </summary>
	[global::Android.Runtime.Register ("com/lormevik/view/PDFViewDual", DoNotGenerateAcw=true)]
	public class PDFViewDual : global::Com.Lormevik.View.PDFView {
		/// <summary>
		/// The static table caches this class's JNI handle and method IDs for all instances.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/lormevik/view/PDFViewDual", typeof (PDFViewDual));

		/// <summary>
		/// Hides the base class_ref, so this class resolves its own JNI class.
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

		protected PDFViewDual (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFViewDual']/constructor[@name='PDFViewDual' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register (".ctor", "(Landroid/content/Context;)V", "")]
		public unsafe PDFViewDual (global::Android.Content.Context p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Returns early when a Java peer is already attached, which avoids creating a second
			// Java object.
			if (Handle != IntPtr.Zero)
				return;

			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// Passing GetType() lets a managed subclass be created as its own registered Java
				// type.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;)V", GetType (), __args);
				// The wrapper takes ownership of the returned local reference.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;)V", this, __args);
			} finally {
				// Keeps p0 alive while Java still uses its handle.
				global::System.GC.KeepAlive (p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFViewDual']/method[@name='vSetLayoutPara' and count(parameter)=4 and parameter[1][@type='boolean[]'] and parameter[2][@type='boolean[]'] and parameter[3][@type='boolean'] and parameter[4][@type='boolean']]"
		[Register ("vSetLayoutPara", "([Z[ZZZ)V", "")]
		public unsafe void VSetLayoutPara (bool[] p0, bool[] p1, bool p2, bool p3)
		{
			// Each array is copied into a new JNI boolean array, and these copies live until the
			// finally block deletes them.
			IntPtr native_p0 = JNIEnv.NewArray (p0);
			IntPtr native_p1 = JNIEnv.NewArray (p1);
			try {
				// p0 and p1 mark, per page, the pages shown alone (null for the default), p2 orders
				// right to left.
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue (native_p0);
				__args [1] = new JniArgumentValue (native_p1);
				__args [2] = new JniArgumentValue (p2);
				__args [3] = new JniArgumentValue (p3);
				// Nonvirtual dispatch runs PDFViewDual's own Java method even when a Java subclass
				// overrides it.
				_members.InstanceMethods.InvokeNonvirtualVoidMethod ("vSetLayoutPara.([Z[ZZZ)V", this, __args);
			} finally {
				// The copy-back runs even if the Java call throws. It is skipped for null arrays,
				// so a null argument stays null. Each local reference is deleted so repeated calls
				// do not fill the JNI local-reference table.
				if (p0 != null) {
					JNIEnv.CopyArray (native_p0, p0);
					JNIEnv.DeleteLocalRef (native_p0);
				}
				if (p1 != null) {
					JNIEnv.CopyArray (native_p1, p1);
					JNIEnv.DeleteLocalRef (native_p1);
				}
				// Both arrays stay reachable until copying back has finished.
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p1);
			}
		}
	}
}
