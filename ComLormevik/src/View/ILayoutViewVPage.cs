/*
 * Declares the managed face of Java's ILayoutView.IVPage and the wrapper used for Java page
 * objects that have no managed peer. The interface adds no members of its own, so managed code can
 * only pass a page along or use its IJavaObject handle. The Register attribute names
 * ILayoutViewVPageInvoker as the type to wrap such objects with. The wrapper checks the object's
 * type when it is constructed and keeps a global reference to its runtime class until Dispose.
 */
#pragma warning disable 1591

using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Lormevik.View {

	/// <summary>
	/// A page of an ILayoutView layout as the layout listener receives it; GLPage is one.
	/// </summary>
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.lormevik.view']/interface[@name='ILayoutView.IVPage']"
	[Register ("com/lormevik/view/ILayoutView$IVPage", "", "Com.Lormevik.View.ILayoutViewVPageInvoker")]
	public interface ILayoutViewVPage : IJavaObject {
	}

	/// <summary>
	/// Wraps a Java page object that has no managed peer.
	/// </summary>
	[global::Android.Runtime.Register ("com/lormevik/view/ILayoutView$IVPage", DoNotGenerateAcw=true)]
	internal class ILayoutViewVPageInvoker : global::Java.Lang.Object, ILayoutViewVPage {
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/lormevik/view/ILayoutView$IVPage", typeof (ILayoutViewVPageInvoker));

		/// <summary>
		/// The interface class, used only for the type check in Validate.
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
			get { return class_ref; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Global reference to the wrapped object's runtime class; ThresholdClass returns it, and
		/// it is IntPtr.Zero once disposed.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Returns the registered managed object for handle, or a wrapper for it, typed as the page
		/// interface.
		/// </summary>
		public static new global::Com.Lormevik.View.ILayoutViewVPage GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Lormevik.View.ILayoutViewVPage> (handle, transfer);
		}

		static IntPtr Validate (IntPtr handle)
		{
			// Evaluated inside the base constructor call, so a handle to an object that is not an
			// IVPage throws InvalidCastException before the wrapper takes it over.
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.lormevik.view.ILayoutView.IVPage"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// Zeroing class_ref after the delete makes a repeated Dispose skip freeing the same
			// global reference again.
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public ILayoutViewVPageInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// The local class reference from GetObjectClass is promoted to a global one and then
			// freed, so only the global reference outlives this constructor.
			IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}
	}
}
