/*
 * Wraps the Java ComboList view so that C# can create one and hand it its option strings. The
 * public constructor builds the Java object through _members and binds this managed object to it.
 * Set_opts copies a managed string array to Java and back again. Since the class derives from
 * ListView, the inherited view members act on the same Java object.
 */
#pragma warning disable 1591

using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Lormevik.Util {

	/// <summary>
	/// The drop-down list of a combo-box form field: a ListView that shows the options set with Set_opts.
	/// </summary>
	[global::Android.Runtime.Register ("com/lormevik/util/ComboList", DoNotGenerateAcw=true)]
	public class ComboList : global::Android.Widget.ListView {
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/lormevik/util/ComboList", typeof (ComboList));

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
		/// Wraps an existing Java ComboList without creating one; transfer decides who owns the
		/// reference.
		/// </summary>
		protected ComboList (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.lormevik.util']/class[@name='ComboList']/constructor[@name='ComboList' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='android.util.AttributeSet']]"
		[Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;)V", "")]
		public unsafe ComboList (global::Android.Content.Context p0, global::Android.Util.IAttributeSet p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Handle is already set when the runtime runs this constructor for a Java object that
			// already exists; making a second Java object would leave the first one unbound, so
			// the constructor returns here.
			if (Handle != IntPtr.Zero)
				return;

			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				// Passing GetType() instead of typeof (ComboList) gives a managed subclass its own
				// Java class; SetHandle adopts the returned local reference before
				// FinishCreateInstance completes construction.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;)V", GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;)V", this, __args);
			} finally {
				// Keeps the context and the attribute set alive until Java is done with their raw
				// handles.
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p1);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='ComboList']/method[@name='set_opts' and count(parameter)=1 and parameter[1][@type='java.lang.String[]']]"
		[Register ("set_opts", "([Ljava/lang/String;)V", "")]
		public unsafe void Set_opts (string[] p0)
		{
			// NewArray copies p0 into a new Java String array, so three options reach Java as a
			// String[3] in the same order.
			IntPtr native_p0 = JNIEnv.NewArray (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				_members.InstanceMethods.InvokeNonvirtualVoidMethod ("set_opts.([Ljava/lang/String;)V", this, __args);
			} finally {
				// Copy-back and freeing of the local reference happen only for a non-null array,
				// and they run even when the call throws.
				if (p0 != null) {
					JNIEnv.CopyArray (native_p0, p0);
					JNIEnv.DeleteLocalRef (native_p0);
				}
				global::System.GC.KeepAlive (p0);
			}
		}
	}
}
