/*
 * Holds a Java RDFilesItem in managed code only as a typed handle; it exposes no Java members, so
 * it is obtained from Java and handed back unchanged. The static _members table resolves the Java
 * class once and supplies class_ref and the threshold properties.
 */
#pragma warning disable 1591

using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Lormevik.Util {

	/// <summary>
	/// One entry of an RDFilesView list: a file or folder with its row view.
	/// </summary>
	[global::Android.Runtime.Register ("com/lormevik/util/RDFilesItem", DoNotGenerateAcw=true)]
	public class RDFilesItem : global::Java.Lang.Object {
		/// <summary>
		/// Shared by all RDFilesItem wrappers; lookups use the Java class name given here.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/lormevik/util/RDFilesItem", typeof (RDFilesItem));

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
		/// Wraps an existing Java object; transfer tells the wrapper whether it owns the reference
		/// and must release it.
		/// </summary>
		protected RDFilesItem (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
