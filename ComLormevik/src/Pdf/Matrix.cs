/*
 * Wraps a Java Matrix object as a typed managed handle, so a matrix obtained from Java can be held
 * in C# and passed back to Java calls; no Java members are bound here. Its Java class is resolved
 * once by the static _members table, which backs class_ref and the threshold properties.
 */
#pragma warning disable 1591

using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Lormevik.Pdf {

	/// <summary>
	/// A transformation matrix between PDF and device coordinates, as the Global conversion helpers take it.
	/// </summary>
	[global::Android.Runtime.Register ("com/lormevik/pdf/Matrix", DoNotGenerateAcw=true)]
	public class Matrix : global::Java.Lang.Object {
		/// <summary>
		/// One table serves every Matrix wrapper; the class name here must name the Java class
		/// exactly.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/lormevik/pdf/Matrix", typeof (Matrix));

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
		/// Adopts a handle that already refers to a Java Matrix; transfer decides whether the
		/// wrapper frees that reference.
		/// </summary>
		protected Matrix (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
