/*
 * Gives managed code a typed handle on a Java DIB object so it can be received from Java and
 * passed back; no Java members are bound. The class is resolved once through the static _members
 * table and reported by class_ref and the threshold properties.
 */
#pragma warning disable 1591

using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Lormevik.Pdf {

	/// <summary>
	/// A device-independent bitmap of the renderer, the target a page is drawn into.
	/// </summary>
	[global::Android.Runtime.Register ("com/lormevik/pdf/DIB", DoNotGenerateAcw=true)]
	public class DIB : global::Java.Lang.Object {
		/// <summary>
		/// Keyed by the Java class name, which must match the name in the Register attribute or the
		/// class cannot be resolved.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/lormevik/pdf/DIB", typeof (DIB));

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
		/// This protected constructor only wraps an existing Java object and creates none; transfer
		/// decides who frees the reference.
		/// </summary>
		protected DIB (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
