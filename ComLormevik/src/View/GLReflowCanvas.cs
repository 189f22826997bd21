/*
 * Holds a Java GLReflowCanvas as a typed managed handle so that it can cross between Java and C#;
 * no Java members are bound on it. Its Java class is resolved a single time through the static
 * _members table, which the class handle and the threshold properties report.
 */
#pragma warning disable 1591

using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Lormevik.View {

	/// <summary>
	/// The result of GLPage.Reflow: a page's text laid out again for the screen width.
	/// </summary>
	[global::Android.Runtime.Register ("com/lormevik/view/GLReflowCanvas", DoNotGenerateAcw=true)]
	public class GLReflowCanvas : global::Java.Lang.Object {
		/// <summary>
		/// The class name here must equal the Java class name, since it is the name the table
		/// resolves.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/lormevik/view/GLReflowCanvas", typeof (GLReflowCanvas));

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
		/// Only wraps a handle that already refers to a Java object; it does not create one.
		/// </summary>
		protected GLReflowCanvas (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
