/*
 * Wraps Java objects of class com/lormevik/view/GLThread so managed code can hold them and pass
 * them around. Every class and type lookup goes through the one static _members table, which
 * resolves the Java class once and supplies both its handle and the managed peer type. The only
 * constructor is protected and adopts a reference that already exists on the Java side.
 */
#pragma warning disable 1591

using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Lormevik.View {

	/// <summary>
	/// The render thread of the OpenGL layout, which GLPage draws on.
	/// </summary>
	[global::Android.Runtime.Register ("com/lormevik/view/GLThread", DoNotGenerateAcw=true)]
	public class GLThread : global::Java.Lang.Object {
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/lormevik/view/GLThread", typeof (GLThread));

		/// <summary>
		/// Static handle of the Java class, the same one ThresholdClass returns; new hides the base
		/// member of the same name.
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
		/// Adopts a reference made on the Java side; transfer decides whether this wrapper takes
		/// over and later releases that reference or leaves it with the caller.
		/// </summary>
		protected GLThread (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
