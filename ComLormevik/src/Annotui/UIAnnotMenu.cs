/*
 * Lets managed code hold the Java menu and its nested callback interface as typed wrappers; no
 * Java methods are bound, so instances only pass between Java and C#. Each type resolves its Java
 * class once through a static _members table. A Java callback object without a managed peer goes
 * through IMemnuCallbackInvoker, which checks the object's class before wrapping it and holds a
 * global reference to that class until Dispose.
 */
#pragma warning disable 1591

using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Lormevik.Annotui {

	/// <summary>
	/// The pop-up menu shown for a selected annotation.
	/// </summary>
	[global::Android.Runtime.Register ("com/lormevik/annotui/UIAnnotMenu", DoNotGenerateAcw=true)]
	public class UIAnnotMenu : global::Java.Lang.Object {
		/// <summary>
		/// The Java class is resolved from this name, which must match that class exactly.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/lormevik/annotui/UIAnnotMenu", typeof (UIAnnotMenu));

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
		/// The only constructor is protected and wraps an existing handle, so menus come from Java
		/// rather than from new; transfer says whether this wrapper takes over the reference and
		/// frees it later.
		/// </summary>
		protected UIAnnotMenu (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Receives the choice made in the annotation menu.
		/// </summary>
		// Metadata.xml XPath interface reference: path="/api/package[@name='com.lormevik.annotui']/interface[@name='UIAnnotMenu.IMemnuCallback']"
		[Register ("com/lormevik/annotui/UIAnnotMenu$IMemnuCallback", "", "Com.Lormevik.Annotui.UIAnnotMenu/IMemnuCallbackInvoker")]
		public interface IMemnuCallback : IJavaObject {
		}

		/// <summary>
		/// Wraps a Java callback that has no managed peer.
		/// </summary>
		[global::Android.Runtime.Register ("com/lormevik/annotui/UIAnnotMenu$IMemnuCallback", DoNotGenerateAcw=true)]
		internal class IMemnuCallbackInvoker : global::Java.Lang.Object, IMemnuCallback {
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/lormevik/annotui/UIAnnotMenu$IMemnuCallback", typeof (IMemnuCallbackInvoker));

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
				// Reads the instance field class_ref, which hides the outer static property of
				// that name, so the base class is given the object's actual runtime class rather
				// than the interface.
				get { return class_ref; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Global reference to the wrapped object's class; set in the constructor, deleted in
			/// Dispose, zero afterwards.
			/// </summary>
			IntPtr class_ref;

			public static new global::Com.Lormevik.Annotui.UIAnnotMenu.IMemnuCallback GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<global::Com.Lormevik.Annotui.UIAnnotMenu.IMemnuCallback> (handle, transfer);
			}

			static IntPtr Validate (IntPtr handle)
			{
				// Validate runs inside the base constructor call, before the handle is adopted, so
				// a Java object that does not implement the callback interface throws
				// InvalidCastException naming its class instead of becoming a mistyped wrapper.
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "com.lormevik.annotui.UIAnnotMenu.IMemnuCallback"));
				return handle;
			}

			protected override void Dispose (bool disposing)
			{
				// The zero check and the reset make a second Dispose harmless, so the global
				// reference is deleted only once.
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			public IMemnuCallbackInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				// GetObjectClass returns a local reference that dies with the current JNI frame,
				// so it is promoted to a global one and the local one is freed at once.
				IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}
		}
	}
}
