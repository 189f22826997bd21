/*
 * Wraps the Java class com/lormevik/view/PDFViewCurl as a managed subclass of PDFView, and every
 * call crosses JNI through the shared static _members table. The public constructor creates a new
 * Java object and binds it to this wrapper. The protected one adopts a Java object that already
 * exists. The peer properties all report this class, so lookups made through the base type resolve
 * against PDFViewCurl.
 */
#pragma warning disable 1591

using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Lormevik.View {

	/// <summary>
	/// Shows one page at a time and turns pages with a page-curl animation.
	/// </summary>
	[global::Android.Runtime.Register ("com/lormevik/view/PDFViewCurl", DoNotGenerateAcw=true)]
	public class PDFViewCurl : global::Com.Lormevik.View.PDFView {
		/// <summary>
		/// One static table per class holds the JNI class handle and cached method IDs, so every
		/// instance reuses the same lookups.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/lormevik/view/PDFViewCurl", typeof (PDFViewCurl));

		/// <summary>
		/// Hides the base class_ref, so code here gets the PDFViewCurl JNI class rather than
		/// PDFView's.
		/// </summary>
		internal static new IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// The runtime compares these threshold values with the object's actual type to choose
		/// between virtual and nonvirtual Java calls.
		/// </summary>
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
		/// Adopts an existing Java object; transfer says whether this wrapper takes over the given
		/// JNI reference.
		/// </summary>
		protected PDFViewCurl (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.lormevik.view']/class[@name='PDFViewCurl']/constructor[@name='PDFViewCurl' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register (".ctor", "(Landroid/content/Context;)V", "")]
		public unsafe PDFViewCurl (global::Android.Content.Context p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero handle means a Java peer is already attached, and creating another Java
			// object here would leave two.
			if (Handle != IntPtr.Zero)
				return;

			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// The runtime type is passed so that a managed subclass gets the Java type
				// registered for it.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;)V", GetType (), __args);
				// TransferLocalRef hands the returned local reference to the wrapper, which then
				// owns and releases it.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;)V", this, __args);
			} finally {
				// Only p0's raw handle went to Java, so p0 is kept reachable until the native
				// constructor returns.
				global::System.GC.KeepAlive (p0);
			}
		}
	}
}
